using UnityEngine;

/// <summary>
/// A pooled projectile of an ammo item: it flies level at the item's ammoSpeed until it hits an
/// enemy or its lifeTime runs out. Every client flies its own copy; only the master's copy deals
/// the damage, which Unit relays to the others.
/// </summary>
public class Ammo : MonoBehaviour
{
    public ItemAsset itemAsset;

    Transform myTransform;
    float direction;
    float dieTime;
    int damage;
    bool flying;

    void Awake()
    {
        myTransform = transform;
    }

    /// <summary>
    /// direction 0 flies left, 1 right; the shot starts yBuffer above pos.
    /// </summary>
    public void Shoot(int direction, Vector3 pos, int extraDamage)
    {
        pos.y += itemAsset.yBuffer;
        myTransform.position = pos;
        this.direction = direction == 0 ? -1f : 1f;
        damage = itemAsset.Damage + extraDamage;
        dieTime = Time.time + itemAsset.lifeTime;
        flying = true;
    }

    void Update()
    {
        if (!flying)
        {
            return;
        }
        if (Time.time >= dieTime)
        {
            Remove();
            return;
        }
        myTransform.position += new Vector3(direction * itemAsset.ammoSpeed * Time.deltaTime, 0f, 0f);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (!flying || col.gameObject.layer != Definitions.kEnemyLayer)
        {
            return;
        }
        Unit unit = col.GetComponent<Unit>();
        if (unit != null && unit.alive)
        {
            if (PhotonNetwork.isMasterClient)
            {
                unit.TakeDamage(damage, itemAsset.knockbackMultiplier);
            }
            Remove();
        }
    }

    void Remove()
    {
        flying = false;
        FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab).FastDestroy(gameObject);
    }
}
