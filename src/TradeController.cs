using UnityEngine;

/// <summary>
/// The trade stands: one TradeNode per player. The node at sibling index 0 is this player's own,
/// the others show what the other players in the room offer.
/// </summary>
public class TradeController : MonoBehaviour
{
    public TradeNode[] nodes;

    void Awake()
    {
        if (nodes == null || nodes.Length == 0)
        {
            nodes = GetComponentsInChildren<TradeNode>(true);
        }
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i].transform.GetSiblingIndex() == 0)
            {
                GameController.instance.myTradeNode = nodes[i];
            }
        }
    }

    // Another player's node (null: a free one).
    TradeNode Find(PhotonPlayer player)
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i] != GameController.instance.myTradeNode && nodes[i].Owner == player)
            {
                return nodes[i];
            }
        }
        return null;
    }

    public void PlayerJoin(PhotonPlayer player)
    {
        TradeNode mine = GameController.instance.myTradeNode;
        if (player.isLocal)
        {
            mine.SetOwner(player);
            mine.PostMyContent();
            return;
        }
        if (Find(player) != null)
        {
            return;
        }
        TradeNode node = Find(null);
        if (node != null)
        {
            node.SetOwner(player);
            // Their offer comes to this node, and this player's offer goes to them.
            node.LoadItemContent();
            mine.RequestAllTrades(player);
        }
    }

    public void PlayerLeft(PhotonPlayer player)
    {
        TradeNode node = Find(player);
        if (node != null)
        {
            node.SetOwner(null);
        }
    }

    public void FindAndClear(PhotonPlayer player)
    {
        TradeNode node = Find(player);
        if (node != null)
        {
            node.LoadNetworkItem(-1, 0, 0);
        }
    }

    public void FindAndLoad(PhotonPlayer player, int id, int price, int qty)
    {
        TradeNode node = Find(player);
        if (node != null)
        {
            node.LoadNetworkItem(id, qty, price);
        }
    }

    public void Clear()
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i] != GameController.instance.myTradeNode)
            {
                nodes[i].SetOwner(null);
            }
        }
    }
}
