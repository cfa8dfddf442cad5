using UnityEngine;

/// <summary>
/// An item lying in the world; the local player picks it up by touching it. Pooled drops go back
/// to their pool, network drops are destroyed by the master.
/// </summary>
public class ItemDrop : Photon.MonoBehaviour
{
    public ItemAsset itemAsset;

    int quantity;
    int zoneId;
    bool pooled;
    bool looted;
    float readyTime;
    Transform myTransform;
    Rigidbody2D body;

    void Awake()
    {
        myTransform = transform;
        body = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// pooled is false for a drop the master made with PhotonNetwork.Instantiate; the other
    /// clients then learn its quantity and zone through RpcInit.
    /// </summary>
    public void Init(Vector3 pos, int xForce, int yForce, int quantity, int zone, bool pooled = true)
    {
        myTransform.position = pos;
        this.pooled = pooled;
        // While it is still being thrown it cannot be picked up, so a dropped item is not caught
        // again by the player who dropped it.
        readyTime = Time.time + 1f;
        RpcInit(quantity, zone);
        if (body != null)
        {
            body.velocity = Vector2.zero;
            body.AddForce(new Vector2(xForce, yForce));
        }
        if (!pooled)
        {
            photonView.RPC("RpcInit", PhotonTargets.Others, quantity, zone);
        }
    }

    [PunRPC]
    void RpcInit(int quantity, int zone)
    {
        this.quantity = quantity;
        zoneId = zone;
        looted = false;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (looted || Time.time < readyTime || col.gameObject.layer != Definitions.kPlayerLayer)
        {
            return;
        }
        PlayerController player = col.GetComponent<PlayerController>();
        if (player != null && player.PhotonView.isMine && GameController.instance.hud.inventory.AddToInventory(itemAsset, quantity))
        {
            GameController.instance.sound.PlaySfx(itemAsset.lootSound);
            if (PhotonNetwork.offlineMode || pooled)
            {
                RpcLooted();
            }
            else
            {
                photonView.RPC("RpcLooted", PhotonTargets.All);
            }
        }
    }

    [PunRPC]
    void RpcLooted()
    {
        looted = true;
        if (PhotonNetwork.offlineMode || pooled)
        {
            FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab).FastDestroy(gameObject);
        }
        else if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }
}
