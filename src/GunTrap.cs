using UnityEngine;

/// <summary>
/// Turret trap: every enemy in its range is fired at while it has ammo, and ammo is loaded by
/// hitting it with its item's trapInteractItem.
/// </summary>
public class GunTrap : Trap
{
    public TextMesh ammoText;
    public int ammo;

    protected override void Start()
    {
        base.Start();
        ShowAmmo();
    }

    public override void Init(int zone, bool left)
    {
        base.Init(zone, left);
        ammo = 0;
        ShowAmmo();
    }

    public void LoadSaveAmmo(int ammo)
    {
        this.ammo = ammo;
        ShowAmmo();
    }

    /// <summary>
    /// Shoots one round of its item's ammo toward the target; only the owner spends ammo.
    /// </summary>
    public virtual void Fire(GameObject targ)
    {
        if (!photonView.isMine || ammo <= 0 || itemAsset.ammo == null)
        {
            return;
        }
        ammo--;
        ShowAmmo();
        GameObject bullet = FastPoolManager.GetPool(itemAsset.ammo.id, itemAsset.ammo.prefab).FastInstantiate();
        bullet.GetComponent<Ammo>().Shoot(targ.transform.position.x < myTransform.position.x ? 0 : 1, myTransform.position, 0);
    }

    public override void Interact(ItemAsset item)
    {
        ItemAsset load = itemAsset.trapInteractItem;
        if (item == null || load == null || item.id != load.id)
        {
            return;
        }
        InventoryManager inventory = GameController.instance.hud.inventory;
        if (!inventory.HaveItems(load.id, 1))
        {
            return;
        }
        inventory.RemoveItems(load.id, 1);
        if (PhotonNetwork.offlineMode)
        {
            RpcAddAmmo(1);
        }
        else
        {
            photonView.RPC("RpcAddAmmo", PhotonTargets.All, 1);
        }
    }

    [PunRPC]
    void RpcAddAmmo(int amount)
    {
        ammo += amount;
        ShowAmmo();
    }

    void ShowAmmo()
    {
        if (ammoText != null)
        {
            ammoText.text = ammo.ToString();
        }
    }

    /// <summary>
    /// Sent every physics step while an enemy stays in range, so that a turret firing in rounds
    /// (HousingMissle) has it reported again for each round.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        OnTriggerEnter2D(col);
    }

    protected override void OnTriggerEnter2D(Collider2D col)
    {
        if (alive && col.gameObject.layer == Definitions.kEnemyLayer)
        {
            Fire(col.gameObject);
        }
    }
}
