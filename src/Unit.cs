using UnityEngine;

/// <summary>
/// An enemy driven by its UnitAsset: one that can attack chases the nearest live player in sight
/// and strikes the local player while it touches him. It takes hits until its hit points run out,
/// then drops its loot and leaves the scene. Every client applies each hit; only the master drops
/// loot and destroys the network object.
/// </summary>
public class Unit : Photon.MonoBehaviour
{
    public UnitAsset unitAsset;
    public int hp;
    public bool alive;

    Transform myTransform;
    Rigidbody2D body;
    PlayerController target;
    float nextTargetCheck;
    float nextAttack;

    void Awake()
    {
        myTransform = transform;
        body = GetComponent<Rigidbody2D>();
    }

    void OnEnable()
    {
        if (unitAsset != null)
        {
            Init(unitAsset);
        }
    }

    public void Init(UnitAsset asset)
    {
        unitAsset = asset;
        hp = asset.maxHp;
        alive = true;
    }

    /// <summary>
    /// The target is looked for again every recheckTarget seconds; only the master (or an offline
    /// game) pushes the unit toward it, its horizontal speed kept within maxVelocity.
    /// </summary>
    void Update()
    {
        if (!alive || !unitAsset.canAttack)
        {
            return;
        }
        if (Time.time >= nextTargetCheck)
        {
            nextTargetCheck = Time.time + unitAsset.recheckTarget;
            target = NearestPlayer();
        }
        if (target != null && !target.dead && body != null && PhotonNetwork.isMasterClient)
        {
            body.AddForce(new Vector2(target.Position.x < myTransform.position.x ? -unitAsset.moveSpeed : unitAsset.moveSpeed, 0));
            Vector2 velocity = body.velocity;
            velocity.x = Mathf.Clamp(velocity.x, -unitAsset.maxVelocity, unitAsset.maxVelocity);
            body.velocity = velocity;
        }
    }

    PlayerController NearestPlayer()
    {
        PlayerController nearest = null;
        float nearestDistance = unitAsset.sightRange;
        foreach (PlayerController player in GameController.instance.networkManager.players)
        {
            if (player != null && !player.dead)
            {
                float distance = ((Vector2)(player.Position - myTransform.position)).magnitude;
                if (distance <= nearestDistance)
                {
                    nearest = player;
                    nearestDistance = distance;
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// Each client strikes only its own player, at most once every attackSpeed seconds.
    /// </summary>
    void OnCollisionStay2D(Collision2D col)
    {
        PlayerController player = GameController.instance.player;
        if (alive && unitAsset.canAttack && Time.time >= nextAttack && player != null && !player.dead && col.gameObject == player.gameObject)
        {
            nextAttack = Time.time + unitAsset.attackSpeed;
            if (!player.TakeDamage(unitAsset.damage) && unitAsset.specialSkill != UnitStatus.None)
            {
                player.AddStatus(unitAsset.specialSkill);
            }
        }
    }

    /// <summary>
    /// A hit made on this client is relayed to the others, which apply it with fromNetwork set.
    /// </summary>
    public void TakeDamage(int damage, float knockbackMultiplier, bool fromNetwork = false)
    {
        if (!alive)
        {
            return;
        }
        if (!fromNetwork && !PhotonNetwork.offlineMode)
        {
            photonView.RPC("RpcTakeDamage", PhotonTargets.Others, damage, knockbackMultiplier);
        }

        hp -= damage;
        GameController.instance.sound.PlaySfx(unitAsset.hitSound);
        GameObject dmgText = FastPoolManager.GetPool(Definitions.kDmgTextPoolId, null, false).FastInstantiate();
        dmgText.GetComponent<DamageText>().SetDamage(damage, null, false, myTransform.position);

        if (hp <= 0)
        {
            Die();
        }
        else if (unitAsset.knockBackOnHit && body != null)
        {
            // Pushed away from the local player: a player on the left knocks it to the right.
            PlayerController player = GameController.instance.player;
            bool fromLeft = player == null || player.Position.x < myTransform.position.x;
            body.velocity = Vector2.zero;
            body.AddForce((fromLeft ? unitAsset.knockBackForce_Right : unitAsset.knockBackForce_Left) * knockbackMultiplier);
        }
    }

    [PunRPC]
    void RpcTakeDamage(int damage, float knockbackMultiplier)
    {
        TakeDamage(damage, knockbackMultiplier, true);
    }

    void Die()
    {
        alive = false;
        GameController.instance.sound.PlaySfx(unitAsset.deathSound);
        if ((int)unitAsset.deathId > 10000)
        {
            GameObject eff = FastPoolManager.GetPool((int)unitAsset.deathId).FastInstantiate();
            eff.transform.position = myTransform.position;
        }

        if (PhotonNetwork.isMasterClient && !NetworkManager.resumeWipe)
        {
            Drop();
        }

        foreach (HousingMissle turret in FindObjectsOfType<HousingMissle>())
        {
            turret.RemoveUnit(gameObject);
        }

        if (PhotonNetwork.offlineMode)
        {
            FastPoolManager.GetPool(unitAsset.id, unitAsset.prefab).FastDestroy(gameObject);
        }
        else if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// alwaysDrop always falls; the loot table adds minLoot to maxLoot picks (both inclusive).
    /// </summary>
    void Drop()
    {
        Zone zone = GetComponentInParent<Zone>();
        int zoneId = zone != null ? zone.zoneAsset.zoneId : -1;

        if (unitAsset.alwaysDrop != null)
        {
            DropLoot(unitAsset.alwaysDrop, zoneId);
        }

        int count = Random.Range(unitAsset.minLoot, unitAsset.maxLoot + 1);
        if (count > 0 && unitAsset.lootTable != null)
        {
            unitAsset.lootTable.rdsCount = count;
            foreach (var item in unitAsset.lootTable.rdsResult)
            {
                RDSItem loot = item as RDSItem;
                if (loot != null)
                {
                    DropLoot(loot.ItemAssetId, zoneId);
                }
            }
        }
    }

    void DropLoot(ItemAsset item, int zoneId)
    {
        if (item.prefab != null)
        {
            GameController.instance.dropManager.DropItem(
                myTransform.position,
                Random.Range(-150, 150),
                Random.Range(200, 250),
                item,
                item.Quantity,
                zoneId,
                unitAsset.localDropOnly);
        }
    }
}
