using UnityEngine;

/// <summary>
/// A follower summoned from a pet item; online every client links it to its owner through
/// RpcSetPet.
/// </summary>
public class Pet : Photon.MonoBehaviour
{
    public ItemAsset itemAsset;
    public bool alive;
    public int ownerId;

    Transform myTransform;

    void Awake()
    {
        myTransform = transform;
    }

    /// <summary>
    /// Summoned next to the local player, who owns it.
    /// </summary>
    public void Init()
    {
        alive = true;
        if (GameController.instance.player != null)
        {
            Teleport(GameController.instance.player.Position);
        }
    }

    public void Teleport(Vector3 pos)
    {
        myTransform.position = pos;
    }

    /// <summary>
    /// A pet already removed is left alone, so an owner replacing it twice frees it once.
    /// </summary>
    public void Remove()
    {
        if (!alive)
        {
            return;
        }
        alive = false;
        if (PhotonNetwork.offlineMode)
        {
            FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab).FastDestroy(gameObject);
        }
        else if (photonView.isMine || PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    [PunRPC]
    void RpcSetPet(int ownerActorId)
    {
        ownerId = ownerActorId;
        alive = true;
        PlayerController owner = GameController.instance.networkManager.FindPlayer(ownerActorId);
        if (owner != null)
        {
            owner.SetPet(this);
        }
    }
}
