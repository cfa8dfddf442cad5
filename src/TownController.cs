using UnityEngine;

/// <summary>
/// The town, where the game starts and players come back to. Init only makes it the current place;
/// its callers move the player (entry at game start, the map's townEntry afterwards).
/// </summary>
public class TownController : MonoBehaviour
{
    public Transform entry;

    // Where the ad chest appears.
    public Transform otherEntry;

    public HostPortal hostPortal;

    ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();

    public void Init(bool gameStart)
    {
        GameController gc = GameController.instance;
        gc.map.myCurrentZone = -1;
        properties["zone"] = -1;
        PhotonNetwork.player.SetCustomProperties(properties);
        gc.suvivalWeather.InTown();
        gc.sound.PlayTownMusic();
        gc.adPromo.CheckForAdPromo();
    }

    public void Reset()
    {
        hostPortal.Close();
    }
}
