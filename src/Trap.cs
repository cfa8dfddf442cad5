/*
 * Base placed trap with hit points that damages enemy units entering its trigger and loses life on
 * each use or hit. Gameplay changes run only offline or on the master client, which sends
 * RpcTakeHit so other clients mirror the HP loss and damage text. When HP reaches zero the trap
 * leaves its zone, plays its death sound and optional effect, and fades out. Remove then returns
 * it to the pool offline or destroys it over the network.
 */
using UnityEngine;
using DG.Tweening;

public class Trap : Objects
{
    int currentHP;

    /// <summary>
    /// -1 means the trap was added to the map itself rather than to a zone, and such traps are not
    /// removed from any zone on death.
    /// </summary>
    protected int zoneId;
    public bool hasTrigger = true;

    protected override void Setup()
    {
        sprite.sprite = itemAsset.sprite;
    }

    protected virtual void Start()
    {
        alive = true;
        sprite.color = Color.white;
        // Init, and LoadHP for a loaded trap, run before Start and have set the hit points already.
        if (currentHP <= 0)
        {
            currentHP = itemAsset.trapHP;
        }

        // Network-spawned copies carry their zone as the first instantiation value, so each copy
        // registers itself where it spawns.
        if (photonView.instantiationData != null)
        {
            int zone = (int)photonView.instantiationData[0];
            zoneId = zone;
            if (zone != -1)
            {
                GameController.instance.map.Zone(zone).AddSpawned(this);
            }
            else
            {
                GameController.instance.map.AddSpawned(this);
            }
        }
    }

    public virtual void Init(int zone, bool left)
    {
        if (zone != -1)
        {
            GameController.instance.map.Zone(zone).AddSpawned(this);
        }
        else
        {
            GameController.instance.map.AddSpawned(this);
        }
        zoneId = zone;

        alive = true;
        sprite.color = Color.white;
        currentHP = itemAsset.trapHP;
    }

    public int CurrentHP
    {
        get
        {
            return currentHP;
        }
    }

    public void LoadHP(int hp)
    {
        currentHP = hp;
    }

    public override void Remove()
    {
        alive = false;

        if (PhotonNetwork.offlineMode)
        {
            FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab).FastDestroy(gameObject);
        }
        else if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    protected virtual void Use(Unit unit)
    {
        if (unit == null)
        {
            return;
        }

        // Example: with trapHP 10 and trapLifePerUse 3, the fourth use leaves -2 and starts the
        // death sequence.
        if (PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient)
        {
            unit.TakeDamage(itemAsset.trapDmg, itemAsset.knockbackMultiplier);

            currentHP -= itemAsset.trapLifePerUse;
            if (!PhotonNetwork.offlineMode)
            {
                photonView.RPC("RpcTakeHit", PhotonTargets.Others, itemAsset.trapLifePerUse);
            }

            GameController.instance.sound.PlaySfx(itemAsset.hitSound);

            if (currentHP <= 0)
            {
                if (zoneId != -1)
                {
                    GameController.instance.map.Zone(zoneId).RemoveSpawned(this);
                }

                alive = false;
                GameController.instance.sound.PlaySfx(itemAsset.deadSound);

                if ((int)itemAsset.deathEffect > 10000)
                {
                    GameObject eff = FastPoolManager.GetPool((int)itemAsset.deathEffect).FastInstantiate();
                    eff.transform.position = myTransform.position;
                }

                sprite.DOFade(0, 0.5f).OnComplete(Remove);
            }
        }
    }

    /// <summary>
    /// Derived from currentHP, separate from the alive field that the trigger checks.
    /// </summary>
    public bool Alive
    {
        get
        {
            return currentHP > 0;
        }
    }

    /// <summary>
    /// Returns false only when this hit kills the trap. Clients that are neither offline nor master
    /// change nothing and return true.
    /// </summary>
    public override bool TakeHit(int dmg)
    {
        if (PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient)
        {
            currentHP -= dmg;

            GameController.instance.sound.PlaySfx(itemAsset.hitSound);

            this.DamageText(dmg);

            if (!PhotonNetwork.offlineMode)
            {
                photonView.RPC("RpcTakeHit", PhotonTargets.Others, dmg);
            }

            if (currentHP <= 0)
            {
                if (zoneId != -1)
                {
                    GameController.instance.map.Zone(zoneId).RemoveSpawned(this);
                }

                alive = false;
                GameController.instance.sound.PlaySfx(itemAsset.deadSound);

                if ((int)itemAsset.deathEffect > 10000)
                {
                    GameObject eff = FastPoolManager.GetPool((int)itemAsset.deathEffect).FastInstantiate();
                    eff.transform.position = myTransform.position;
                }

                sprite.DOFade(0, 0.5f).OnComplete(Remove);

                return false;
            }
        }

        return true;
    }

    [PunRPC]
    protected void RpcTakeHit(int dmg)
    {
        currentHP -= dmg;

        if (currentHP <= 0)
        {
            alive = false;
        }

        GameController.instance.sound.PlaySfx(itemAsset.hitSound);

        this.DamageText(dmg);
    }

    protected void DamageText(int damage)
    {
        GameObject dmgText = FastPoolManager.GetPool(Definitions.kDmgTextPoolId).FastInstantiate();
        dmgText.GetComponent<DamageText>().SetTrapDamage(damage, null, false, myTransform.position);
    }

    protected virtual void OnTriggerEnter2D(Collider2D col)
    {
        // Use ignores colliders without a Unit component, since GetComponent then yields null.
        if (hasTrigger && alive && col.gameObject.layer == Definitions.kEnemyLayer)
        {
            Use(col.GetComponent<Unit>());
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D col)
    {
    }
}

/// <summary>
/// Plain value record of one trap: item id, position, the left flag, hit points and ammo.
/// </summary>
public struct TrapSave
{
    public int id;
    public Vector3 pos;
    public bool left;
    public int hp;
    public int ammo;

    public TrapSave(int id, Vector3 pos, bool left, int hp, int ammo)
    {
        this.id = id;
        this.pos = pos;
        this.left = left;
        this.hp = hp;
        this.ammo = ammo;
    }
}
