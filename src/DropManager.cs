/*
 * Spawns item drops and placed traps, either locally from object pools or, in an online game,
 * through the Photon master client. DropItem and PlaceItem choose the path. Offline play, and
 * local drops, go to _DropItem or _PlaceItem; otherwise the request is sent by item id to the
 * master client, whose RPC looks the asset up in the item list and creates a networked object by
 * prefab name. The class exposes itself through a static instance set in Awake.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class DropManager : Photon.MonoBehaviour {

    private PhotonView photonView;
    public static DropManager instance
    {
        get {
            return _instance;
        }
    }

    private static DropManager _instance;
    private object[] zoneData = new object[2];
    private List<DData> ddata = new List<DData>();

    void Awake()
    {
        // The most recent Awake wins; other code reaches the manager through instance.
        _instance = this;
        photonView = GetComponent<PhotonView>();
    }

    public static void LogDrop(int itemId, int quantity)
    {
    }

    public void DropItem(Vector3 pos, int xForce, int yForce, ItemAsset item, int quantity = 1, int zone = 0, bool localDrop = false)
    {
        // Items without a prefab are not dropped at all.
        if (item.prefab != null)
        {
            if (localDrop || PhotonNetwork.offlineMode)
            {
                _DropItem(pos, xForce, yForce, item, quantity, zone);
            }
            else
            {
                // Only the item id crosses the network; the master resolves the ItemAsset again in
                // RPCDropItem.
                photonView.RPC("RPCDropItem", PhotonTargets.MasterClient, pos, xForce, yForce, item.id, quantity, zone);
            }
        }
    }

    void _DropItem(Vector3 pos, int xForce, int yForce, ItemAsset item, int quantity, int zone)
    {
        // Pooled per item id, so repeated drops of one item reuse objects.
        GameObject drop = FastPoolManager.GetPool(item.id, item.prefab).FastInstantiate();
        ItemDrop iDrop = drop.GetComponent<ItemDrop>();
        iDrop.Init(pos, xForce, yForce, quantity, zone);
    }

    [PunRPC]
    void RPCDropItem(Vector3 pos, int xForce, int yForce, int itemId, int quantity, int zone)
    {
        try
        {
            ItemAsset item = GameController.instance.itemList.Item(itemId);
            GameObject itemDrop = PhotonNetwork.Instantiate(item.prefab.name, pos, Quaternion.identity, 0, null);
            itemDrop.GetComponent<ItemDrop>().Init(pos, xForce, yForce, quantity, zone, false);
        }
        catch(System.Exception)
        {
            // Any failure is replaced by an exception whose message names the item id; the
            // original exception is not attached as the inner exception.
            throw new System.Exception("RPC Drop Item ID: " + itemId);
        }
    }

    public void PlaceItem(Vector3 pos, ItemAsset item, int zone, bool left, bool load = false, int loadHP = -1, int loadAmmo = -1)
    {
        if (!load)
        {
            // New placements sit half a unit to the chosen side, so x = 3 placed left becomes 2.5.
            // Loaded placements already carry their final position and are not shifted.
            pos.x += (left ? -0.5f : 0.5f);
        }
        if (PhotonNetwork.offlineMode)
        {
            _PlaceItem(pos, item, zone, left, loadHP, loadAmmo);
        }
        else
        {
            if (PhotonNetwork.isMasterClient)
            {
                // The master calls the RPC body directly instead of sending an RPC.
                RPCPlaceItem(pos, item.id, zone, left, loadHP, loadAmmo);
            }
            else
            {
                photonView.RPC("RPCPlaceItem", PhotonTargets.MasterClient, pos, item.id, zone, left, loadHP, loadAmmo);
            }
        }
    }

    void _PlaceItem(Vector3 pos, ItemAsset item, int zone, bool left, int loadHp, int loadAmmo)
    {
        GameObject trap = FastPoolManager.GetPool(item.id, item.prefab).FastInstantiate();
        // Traps are always placed at z = 5, both here and in RPCPlaceItem.
        pos.z = 5f;
        trap.transform.position = pos;
        Trap t = trap.GetComponent<Trap>();
        t.Init(zone, left);
        // -1 means no saved value. Loaded HP is applied only when given, and loaded ammo only when
        // given and only to a GunTrap.
        if (loadHp != -1)
            t.LoadHP(loadHp);
        if (loadAmmo != -1 && t is GunTrap)
            ((GunTrap)t).LoadSaveAmmo(loadAmmo);
    }

    [PunRPC]
    void RPCPlaceItem(Vector3 pos, int itemId, int zone, bool left, int loadHp, int loadAmmo)
    {
        // zoneData is a single reused array, passed as instantiation data, that carries zone and
        // then left.
        zoneData[0] = zone;
        zoneData[1] = left;

        ItemAsset item = GameController.instance.itemList.Item(itemId);
        pos.z = 5f;
        GameObject trap = PhotonNetwork.Instantiate(item.prefab.name, pos, Quaternion.identity, 0, zoneData);
        trap.transform.position = pos;
        Trap t = trap.GetComponent<Trap>();
        t.Init(zone, left);
        if (loadHp != -1)
            t.LoadHP(loadHp);
        if (loadAmmo != -1 && t is GunTrap)
            ((GunTrap)t).LoadSaveAmmo(loadAmmo);
    }
}

[System.Serializable]
public class DData
{
    public int xForce;
    public int yForce;
    public int quantity;
    public int zone;
    public Vector3 pos;
    public int itemId;
    public bool left;
}
