using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

/// <summary>
/// A part of the map entered through a Teleporter. Every client spawns the resource nodes (node ids
/// are their index, so hits can be relayed by id); the master client spawns the enemies.
/// </summary>
public class Zone : Photon.MonoBehaviour
{
    public ZoneAsset zoneAsset;

    // Where the player arrives; the points below are children of the zone.
    public Transform entry;

    // Node i stands at nodePoints[i] and is of nodeAssets[i % nodeAssets.Length].
    public ItemAsset[] nodeAssets = new ItemAsset[0];
    public Transform[] nodePoints = new Transform[0];

    public Transform[] enemyPoints = new Transform[0];
    public int enemyCount;

    // The zone picks its enemyList among these.
    public UnitAssetList[] enemyLists = new UnitAssetList[0];
    protected UnitAssetList enemyList;

    protected Transform myTransform;
    // True while the player is still to be moved here (the game starts in a zone before the player
    // is spawned).
    protected bool movingPlayer;

    List<Resource> nodes = new List<Resource>();
    List<GameObject> enemies = new List<GameObject>();
    List<Trap> traps = new List<Trap>();
    bool nodesSpawned, enemiesSpawned;
    ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();

    protected void Awake()
    {
        myTransform = transform;
        Setup();
    }

    protected virtual void Setup()
    {
    }

    public PhotonView PhotonView
    {
        get { return photonView; }
    }

    /// <summary>
    /// teleport is false when the player walked in through a trigger portal and is already here.
    /// </summary>
    public virtual void Init(bool teleport)
    {
        GameController gc = GameController.instance;
        gc.map.myCurrentZone = zoneAsset.zoneId;
        properties["zone"] = zoneAsset.zoneId;
        PhotonNetwork.player.SetCustomProperties(properties);
        gc.suvivalWeather.OutTown();
        gc.sound.PlaySfx(zoneAsset.enterSound);
        if (zoneAsset.arena)
        {
            gc.sound.PlayArenaMusic();
        }

        SpawnNodes();
        if (PhotonNetwork.isMasterClient)
        {
            SpawnEnemies();
        }
        else
        {
            photonView.RPC("RpcSpawnEnemies", PhotonTargets.MasterClient);
        }

        if (teleport)
        {
            movingPlayer = true;
            Timing.RunCoroutine(_MovePlayer());
        }
    }

    IEnumerator<float> _MovePlayer()
    {
        // At game start the player is spawned right after the zone is entered.
        if (GameController.instance.player == null)
        {
            yield return Timing.WaitForSeconds(0f);
        }
        if (GameController.instance.player != null && GameController.instance.map.myCurrentZone == zoneAsset.zoneId)
        {
            GameController.instance.player.Teleport(entry.position);
        }
        movingPlayer = false;
    }

    public void ExitZone(bool teleport)
    {
        GameController gc = GameController.instance;
        gc.town.Init(false);
        if (teleport && gc.player != null)
        {
            gc.player.Teleport(gc.map.townEntry.position);
        }

        // A zone nobody is in any more starts over.
        if (!Occupied)
        {
            if (PhotonNetwork.offlineMode)
            {
                Reset();
            }
            else
            {
                gc.server.ResetZone(zoneAsset.zoneId);
            }
        }
    }

    protected bool Occupied
    {
        get
        {
            if (PhotonNetwork.offlineMode)
            {
                return GameController.instance.map.myCurrentZone == zoneAsset.zoneId;
            }
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                object zone = p.customProperties["zone"];
                if (zone is int && (int)zone == zoneAsset.zoneId)
                {
                    return true;
                }
            }
            return false;
        }
    }

    void SpawnNodes()
    {
        if (nodesSpawned || nodeAssets.Length == 0)
        {
            return;
        }
        nodesSpawned = true;
        for (int i = 0; i < nodePoints.Length; i++)
        {
            ItemAsset asset = nodeAssets[i % nodeAssets.Length];
            GameObject go = FastPoolManager.GetPool(asset.id, asset.prefab).FastInstantiate(myTransform);
            Resource node = go.GetComponent<Resource>();
            node.myZone = this;
            node.networkObjectId = i;
            Vector3 pos = nodePoints[i].localPosition;
            node.Init(pos.x, pos.y);
            nodes.Add(node);
        }
    }

    [PunRPC]
    void RpcSpawnEnemies()
    {
        SpawnEnemies();
    }

    void SpawnEnemies()
    {
        if (enemiesSpawned)
        {
            return;
        }
        enemiesSpawned = true;
        GenerateEnemyList();
        for (int i = 0; i < enemyCount && enemyPoints.Length > 0; i++)
        {
            Vector3 pos = enemyPoints[i % enemyPoints.Length].localPosition;
            AddEnemy(pos.x, pos.y);
        }
    }

    protected virtual void GenerateEnemyList()
    {
        if (enemyLists.Length > 0)
        {
            enemyList = enemyLists[Random.Range(0, enemyLists.Length)];
        }
    }

    /// <summary>
    /// x and y are relative to the zone; without a unit one is drawn from enemyList's spawn table.
    /// </summary>
    protected void AddEnemy(float x, float y, UnitAsset unit = null)
    {
        if (unit == null && enemyList != null)
        {
            enemyList.lootTable.rdsCount = 1;
            foreach (var entry in enemyList.lootTable.rdsResult)
            {
                unit = (entry as RDSItem).UnitAssetId;
            }
        }
        if (unit == null || unit.prefab == null)
        {
            return;
        }

        // Dead enemies went back to their pool and may come out again below.
        enemies.RemoveAll(e => e == null || !e.activeInHierarchy);
        GameObject go;
        if (PhotonNetwork.offlineMode)
        {
            go = FastPoolManager.GetPool(unit.id, unit.prefab).FastInstantiate();
        }
        else
        {
            go = PhotonNetwork.Instantiate(unit.prefab.name, myTransform.position, Quaternion.identity, 0);
        }
        // Units find the zone they drop their loot in through their parent.
        go.transform.SetParent(myTransform, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.GetComponent<Unit>().Init(unit);
        enemies.Add(go);
    }

    /// <summary>
    /// Called on the new master client: the old master's enemies left with it.
    /// </summary>
    public void RestartEnemies()
    {
        enemies.Clear();
        enemiesSpawned = false;
        if (Occupied)
        {
            SpawnEnemies();
        }
    }

    [PunRPC]
    void RPCNodeTakeDamage(int networkObjectId, int dmg)
    {
        if (networkObjectId >= 0 && networkObjectId < nodes.Count && nodes[networkObjectId] != null)
        {
            nodes[networkObjectId].RPCTakeDamage(dmg);
        }
    }

    public void RemoveNetworkObject(int networkObjectId)
    {
        if (networkObjectId >= 0 && networkObjectId < nodes.Count)
        {
            nodes[networkObjectId] = null;
        }
    }

    public void AddSpawned(Trap trap)
    {
        if (!traps.Contains(trap))
        {
            traps.Add(trap);
        }
    }

    public void RemoveSpawned(Trap trap)
    {
        traps.Remove(trap);
    }

    /// <summary>
    /// Clears the zone: its nodes, enemies and traps go; the next Init spawns them again.
    /// </summary>
    public virtual void Reset()
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i] != null && nodes[i].gameObject.activeInHierarchy)
            {
                nodes[i].alive = false;
                FastPoolManager.GetPool(nodes[i].itemAsset.id, nodes[i].itemAsset.prefab).FastDestroy(nodes[i].gameObject);
            }
        }
        nodes.Clear();
        nodesSpawned = false;

        foreach (GameObject go in enemies)
        {
            if (go != null && go.activeInHierarchy)
            {
                Unit unit = go.GetComponent<Unit>();
                if (PhotonNetwork.offlineMode)
                {
                    FastPoolManager.GetPool(unit.unitAsset.id, unit.unitAsset.prefab).FastDestroy(go);
                }
                else if (PhotonNetwork.isMasterClient)
                {
                    PhotonNetwork.Destroy(go);
                }
            }
        }
        enemies.Clear();
        enemiesSpawned = false;

        foreach (Trap t in traps.ToArray())
        {
            if (t != null && t.gameObject.activeInHierarchy)
            {
                t.Remove();
            }
        }
        traps.Clear();
    }

    public virtual void StartedReset()
    {
    }
}
