using UnityEngine;

/// <summary>
/// A portal in town to the zone the room's host (master client) is in, opened for a player who
/// joins a game already running; it closes when that host leaves.
/// </summary>
public class HostPortal : MonoBehaviour
{
    public Teleporter portal;

    string hostId;

    public void CheckHostForPortal()
    {
        PhotonPlayer host = null;
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            if (p.isMasterClient)
            {
                host = p;
            }
        }
        object zone = host == null ? null : host.customProperties["zone"];
        if (host == null || host.isLocal || !(zone is int) || (int)zone < 0)
        {
            return;
        }
        Zone hostZone = GameController.instance.map.Zone((int)zone);
        if (hostZone == null)
        {
            return;
        }
        hostId = host.userId;
        portal.zoneAsset = hostZone.zoneAsset;
        portal.title.text = GameController.instance.lang.Translate(hostZone.zoneAsset.zoneTitle);
        // This client is not the master, so the portal opens here only.
        portal.EnableTeleporter(true, true);
    }

    public void ClearOldHostPortal(string userId)
    {
        if (hostId != null && hostId == userId)
        {
            Close();
        }
    }

    public void Close()
    {
        hostId = null;
        portal.Reset();
    }
}
