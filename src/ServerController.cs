using UnityEngine;

/// <summary>
/// Room-wide messages: chat, the game start, zone resets, the time of day and friend checks, sent
/// by RPC (offline they run here at once).
/// </summary>
public class ServerController : Photon.MonoBehaviour
{
    public void SendChat(string message)
    {
        photonView.RPC("RpcChat", PhotonTargets.All, message);
    }

    [PunRPC]
    void RpcChat(string message)
    {
        GameController.instance.hud.chat.ChatMessage(message);
    }

    public void StartingGame()
    {
        photonView.RPC("RpcStartGame", PhotonTargets.All);
    }

    [PunRPC]
    void RpcStartGame()
    {
        GameController.instance.StartGame();
    }

    public void ResetZone(int zoneId)
    {
        photonView.RPC("RpcResetZone", PhotonTargets.All, zoneId);
    }

    [PunRPC]
    void RpcResetZone(int zoneId)
    {
        // A player who left from town leaves zone -1, which is no zone.
        Zone zone = GameController.instance.map.Zone(zoneId);
        if (zone != null)
        {
            zone.Reset();
        }
    }

    /// <summary>
    /// Asks the master client for its time of day.
    /// </summary>
    public void GetTime(PhotonPlayer player)
    {
        if (!player.isMasterClient)
        {
            photonView.RPC("RpcRequestTime", PhotonTargets.MasterClient, player);
        }
    }

    [PunRPC]
    void RpcRequestTime(PhotonPlayer player)
    {
        TimeController time = GameController.instance.time;
        photonView.RPC("RpcSetTime", player, time.Clock, time.day);
    }

    [PunRPC]
    void RpcSetTime(float clock, int day)
    {
        GameController.instance.time.SetTime(clock, day);
    }

    /// <summary>
    /// Sent after joining a friend's game: the friend is asked to add this player back.
    /// </summary>
    public void FriendCheck(PhotonPlayer friend)
    {
        photonView.RPC("RpcFriendCheck", friend, PhotonNetwork.player);
    }

    [PunRPC]
    void RpcFriendCheck(PhotonPlayer player)
    {
        GameController gc = GameController.instance;
        if (gc.friends.IsFriend(player.userId))
        {
            gc.friends.UpdateFriend(player.userId, player.name);
        }
        else
        {
            gc.hud.friendRequest.Show(player);
        }
    }
}
