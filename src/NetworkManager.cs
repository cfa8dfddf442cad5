/*
 * Connects the game to Photon and reacts to its callbacks. Awake starts offline with default
 * player properties and base auth values. Multiplayer rebuilds the auth parameters and connects.
 * The server's custom auth reply can apply restrictions, remove gems or restore items and
 * purchases. Once connected, the client joins the lobby, then finds, creates or joins rooms of up
 * to four players, and mirrors joins and leaves into the HUD, friends and trade systems.
 * Disconnect and OnDisconnectedFromPhoton return everything to offline mode. The players list and
 * the shared roomProperties table are reset on each disconnect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ES2Types;
using CodeStage.AntiCheat.ObscuredTypes;


public class NetworkManager : Photon.PunBehaviour
{
    public ObscuredBool useHackServer;
    public ObscuredString versionOverride;
    public ObscuredBool asia;
    
    /// <summary>
    /// Local player's custom properties, sent to the room in OnJoinedRoom. "dead" is read as an int
    /// where 0 means alive, and "zone" is -1 until set elsewhere; the disconnect logic casts both
    /// to int.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
    /// <summary>
    /// Shared by both room-creation paths. StartingGame sets "started" to true and
    /// OnDisconnectedFromPhoton sets it back to false, so a later room begins unstarted.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
    public List<PlayerController> players = new List<PlayerController>();
    private bool ipAdded, nicknameAdded;
    /// <summary>
    /// Exposes only "started" to the lobby.
    /// </summary>
    private string[] lobbyProperties;
    /// <summary>
    /// A single instance reused by every PlayerJoined coroutine rather than allocating a new wait
    /// each time.
    /// </summary>
    private WaitForSeconds wait = new WaitForSeconds(1f);

    private bool needSync;
    private string friendGame;
    public static bool resumeWipe = false;
    private Coroutine wipeClear;

    void Awake()
    {
        PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
        // Starting in offline mode lets single-player code make Photon calls without a server;
        // Multiplayer is the only place here that turns it off.
        PhotonNetwork.offlineMode = true;
        properties.Add("shield", 0);
        properties.Add("helm", 0);
        properties.Add("body", 0);
        properties.Add("weap", 0);
        properties.Add("race", 0);
        properties.Add("dead", 0);
        properties.Add("zone", -1);
        roomProperties.Add("started", false);
        lobbyProperties = new string[] { "started" };

        PhotonNetwork.AuthValues = new AuthenticationValues();
        PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
        PhotonNetwork.AuthValues.AddAuthParameter("c", Helpers.Md5Sum("CBPSG2_" + Definitions.BuildVersion));
        PhotonNetwork.AuthValues.AddAuthParameter("u", GameController.instance.uid);
        PhotonNetwork.AuthValues.AddAuthParameter("did", SystemInfo.deviceUniqueIdentifier);
    }

    public void RestoreUIDUpdate()
    {

    }

    /// <summary>
    /// Duplicates are ignored, so a controller registered twice still counts once in players.Count.
    /// </summary>
    public void AddPlayer(PlayerController player)
    {
        if (!players.Contains(player))
        {
            players.Add(player);
        }
    }

    public void Singleplayer()
    {
        if (PhotonNetwork.connected && !PhotonNetwork.offlineMode)
        {
            Disconnect();
        }
        GameController.instance.StartGame();
    }

    public void Multiplayer()
    {
        // AddAuthParameter appends to this query string, so clearing it first drops the parameters
        // added in Awake or in an earlier call before they are appended again.
        PhotonNetwork.AuthValues.AuthGetParameters = string.Empty;
        PhotonNetwork.AuthValues.AddAuthParameter("c", Helpers.Md5Sum("CBPSG2_" + Definitions.BuildVersion));
        PhotonNetwork.AuthValues.AddAuthParameter("u", GameController.instance.uid);
        PhotonNetwork.AuthValues.AddAuthParameter("did", SystemInfo.deviceUniqueIdentifier);
        PhotonNetwork.AuthValues.AddAuthParameter("ip", ServerCheck.MYIP);
        PhotonNetwork.AuthValues.AddAuthParameter("newauth", "1");
        PhotonNetwork.AuthValues.AddAuthParameter("nn", GameController.instance.hero.nickname);
        PhotonNetwork.AuthValues.AddAuthParameter("h", (GameController.instance.FukNut || GameController.instance.Hacker()) ? "1" : "0");
        PhotonNetwork.AuthValues.AddAuthParameter("age", GameController.instance.HowOldAreYou().ToString());
        PhotonNetwork.AuthValues.UserId = GameController.instance.uid;

        // Builds a server tag from a platform prefix, the saved best region (default "us") and a
        // version suffix. For example, Android with a saved region of "eu" gives "a_eu" followed
        // by Definitions.VERSION.
        string platform = (Application.platform == RuntimePlatform.Android) ? "a_" : "i_";
        if (Definitions.XIAOMI) platform = "x_";
        
        platform += PlayerPrefs.GetString("PUNCloudBestRegion","us");
        platform += (GameController.instance.Hacker() || GameController.instance.FukNut) ? ".50" : Definitions.VERSION;
        PhotonNetwork.AuthValues.AddAuthParameter("se", platform);

        if (!Definitions.AMAZON)
        {
            PhotonNetwork.AuthValues.AddAuthParameter("ufo", Helpers.Md5Sum((GameController.GetSignatureHash()-108) + "flyingufo"));
            if (Definitions.XIAOMI) PhotonNetwork.AuthValues.AddAuthParameter("plf", "4"); else PhotonNetwork.AuthValues.AddAuthParameter("plf", "1");
        }
        else
        {
            PhotonNetwork.AuthValues.AddAuthParameter("plf", "0");
        }
        // Runs after the branches above, so non-Android builds send an extra plf value of "2" in
        // addition to the one already added.
        if (Application.platform != RuntimePlatform.Android) PhotonNetwork.AuthValues.AddAuthParameter("plf", "2");

        GameController.instance.hud.menu.SetUID(GameController.instance.uid);
        GameController.instance.hud.charInfo.SetUID();
        GameController.instance.hud.loading.SetActive(true);
        if (Definitions.AMAZON) PhotonNetwork.AuthValues.AddAuthParameter("amz", "1");
        PhotonNetwork.AuthValues.AddAuthParameter("hufo", Helpers.Md5Sum(GameController.GetSignatureHash() + "_HHHH"));  
        // Going online here has to happen before the connect call below; Disconnect sets it back
        // to true.
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.player.name = GameController.instance.hero.nickname;
        properties["race"] = GameController.instance.hero.race;

        // The session counter defaults to 1 when nothing is saved. It is only sent here;
        // IncreaseSession advances it after the auth reply.
        int sess = 1;
        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=nsess"))
        {
            sess = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=nsess");
        }

        PhotonNetwork.AuthValues.AddAuthParameter("sess", sess.ToString());
        string version = (GameController.instance.Hacker() || GameController.instance.FukNut) ? ".50" : Definitions.VERSION;

        ValController.instance.Validate();
        // If the connect call cannot start, it falls back to Reconnect.
        if (!PhotonNetwork.ConnectToBestCloudServer(version))
        {
            PhotonNetwork.Reconnect();
        }
    }

    /// <summary>
    /// Called from both auth callbacks, so each attempt that gets an answer bumps the stored
    /// counter. For example, with nothing saved it writes 2, and the next Multiplayer call sends 2.
    /// </summary>
    private void IncreaseSession()
    {
        int sess = 1;
        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=nsess"))
        {
            sess = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=nsess");
        }

        sess++;
        ES2.Save(sess, Definitions.m_CharacterSavePath + "&tag=nsess");
    }

    public override void OnCustomAuthenticationResponse(Dictionary<string, object> data)
    {
        // The counter advances before any of the reply is handled, so it still changes if a later
        // cast or parse throws.
        IncreaseSession();

        string reason = string.Empty;
        bool hack = false;
        // Each key is checked independently, so one reply can apply several actions in one pass.
        // The casts assume bool values for flag keys and string values for the rest; any other
        // type throws InvalidCastException.
        foreach (KeyValuePair<string, object> kvp in data)
        {
            if (kvp.Key == "sheepShave" && (bool)kvp.Value == true)
            {
                GameController.instance.FreeWilly(true);
            }

            if (kvp.Key == "refunder")
            {
                // A non-numeric value throws. Negative values are ignored, and zero calls
                // RemoveGems(0).
                int value = int.Parse((string)kvp.Value);
                if (value >= 0)
                {
                    GameController.instance.goods.RemoveGems(value);
                }
            }
                
            if (kvp.Key == "lockDown" && (bool)kvp.Value == true)
            {
                // Saving the flag keeps it across restarts as well as in the static field. The
                // static field is what the check after the loop reads.
                ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=ldown");
                GameController.LockDown = true;
            }

            if (kvp.Key == "hack" && (bool)kvp.Value == true)
            {
                hack = true;
            }

            if (kvp.Key == "AdFlood" && (bool)kvp.Value == true)
            {
                ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=adflood");
                GameController.AdFlood = true;
            }

            if (kvp.Key == "extraReason")
            {
                reason = (string)kvp.Value;
            }

            if (kvp.Key == "purchaseRestore")
            {
                GameController.instance.pppp.RestorePurchase((string)kvp.Value);
            }

            if (kvp.Key == "GrantItm")
            {
                string combined = (string)kvp.Value;
                // Expects "slot,id,qty", for example "1,3,5". Fewer than three fields or
                // non-numeric parts throw here. Items are restored only for a nonzero id and a
                // positive qty.
                string[] contents = combined.Split(","[0]);
                int slot = int.Parse(contents[0]);
                int id = int.Parse(contents[1]);
                int qty = int.Parse(contents[2]);

                if (id > 0 || id < 0)
                {
                    if (qty > 0)
                    {
                        GameController.instance.hud.inventory.ItemRestore(slot, id, qty);
                    }
                }
            }

            // The !TradeLock check avoids saving again when the flag is already set.
            if (kvp.Key == "TradeLock" && (bool)kvp.Value == true && ! GameController.TradeLock)
            {
                GameController.TradeLock = true;
                ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=trlk");
            }

        }
        
        
        // Runs after the loop, so it sees the balance after any refunder removal. Buyers get the
        // fixed negative-gems text; everyone else gets the translated extraReason, which is empty
        // if none was sent.
        if (GameController.instance.goods.Gems < 0)
        {
            if(GameController.instance.goods.Purchased())
                GameController.instance.hud.message.Show(Definitions.kNegativeGems, true);
            else 
                GameController.instance.hud.message.Show(GameController.instance.lang.Translate(reason), true);
            Disconnect();
            
        }
        
        // This check can run as well as the one above, so Disconnect may be called twice for one
        // reply.
        if (hack || GameController.LockDown)
        {
            GameController.instance.hud.message.Show(GameController.instance.lang.Translate(reason), true);
            Disconnect();
        }
        
    }

    public override void OnCustomAuthenticationFailed(string debugMessage)
    {
        IncreaseSession();
        MyAnalytics.LogFail("CustomAuthFail", "Fail");

        GameController.instance.hud.message.Show(Definitions.kCheckConnectionText, true);
        GameController.instance.hud.loading.SetActive(false);
        Disconnect();
    }

    /// <summary>
    /// needSync is set before disconnecting; OnDisconnectedFromPhoton clears it again in its online
    /// branch.
    /// </summary>
    public void DisconnectAndSync()
    {
        needSync = true;
        Disconnect();
    }

    /// <summary>
    /// Hides the loading indicator and forces offline mode immediately after asking Photon to
    /// disconnect. Callers can therefore go straight back to single-player code.
    /// </summary>
    public void Disconnect()
    {
        GameController.instance.hud.loading.SetActive(false);
        PhotonNetwork.Disconnect();
        PhotonNetwork.offlineMode = true;
    }

    /// <summary>
    /// Uses the same options as OnPhotonRandomJoinFailed, except the room is hidden from random
    /// matching unless ALPHA is set. A null name lets Photon generate one, so others join by the
    /// name passed to JoinFriendGame.
    /// </summary>
    public void CreatePrivateRoom()
    {
        RoomOptions ro = new RoomOptions();
        ro.MaxPlayers = 4;
        ro.CustomRoomProperties = roomProperties;
        ro.CustomRoomPropertiesForLobby = lobbyProperties;
        ro.PublishUserId = true;
        if (!GameController.ALPHA) ro.IsVisible = false;
        PhotonNetwork.CreateRoom(null, ro, null);
        
    }

    /// <summary>
    /// Saves only when a local player object exists, meaning a game is in progress. Only the two
    /// timeout causes are logged.
    /// </summary>
    public override void OnConnectionFail(DisconnectCause cause)
    {
        if (GameController.instance.player != null)
        {
            GameController.instance.Save();
        }
        if (cause == DisconnectCause.DisconnectByServerTimeout || cause == DisconnectCause.DisconnectByClientTimeout)
        {
            MyAnalytics.LogFail("OnConnectionFail Timeout", "Fail");
        }
    }

    public void JoinFriendGame(string room, string uid)
    {
        // The friend's uid is kept until OnJoinedRoom, which uses it to find that player in the
        // room and then clears it.
        friendGame = uid;
        PhotonNetwork.JoinRoom(room);
    }

    public void FindGame()
    {
        // A null filter and 0 max players accept any open room. If none is found,
        // OnPhotonRandomJoinFailed creates a public one.
        PhotonNetwork.JoinRandomRoom(null, 0, MatchmakingMode.RandomMatching, null, null, null);
    }

    void OnJoinedLobby()
    {
        GameController.instance.hud.loading.SetActive(false);
    }

    public void FindFriends()
    {
        if (GameController.instance.friends.HasFriends())
        {
            PhotonNetwork.FindFriends(GameController.instance.friends.Friends());
        }
        else
        {
            // Passing null when there are no friends lets the menu show an empty list without a
            // server round trip.
            GameController.instance.hud.menu.ShowFriendsList(null);
        }
    }

    public override void OnUpdatedFriendList()
    {
        GameController.instance.hud.menu.ShowFriendsList(PhotonNetwork.Friends);
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        GameController.instance.hud.message.Show(Definitions.kCheckConnectionText, true);
        GameController.instance.hud.loading.SetActive(false);
        Disconnect();
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        // Only the room-full error shows a message; other join failures are silently ignored here.
        if (Convert.ToInt32(codeAndMsg[0]) == Definitions.kGameFullError)
        {
            GameController.instance.hud.message.Show(Definitions.kGameFullText, true);
        }
    }

    void OnConnectedToMaster()
    {
        // Joining the lobby is what eventually hides the loading indicator in OnJoinedLobby.
        if (!PhotonNetwork.offlineMode)
        {
            PhotonNetwork.JoinLobby();
        }
    }

    void OnJoinedRoom()
    {
        GameController.instance.hud.menu.HideFriendsListButton();
        // Publishing the local properties first lets other clients read "zone" and "dead" for this
        // player.
        PhotonNetwork.player.SetCustomProperties(properties);
        // A joining client lists everyone already present, itself included, and records them as
        // friends. The master client lists only itself, since it has just created the room or took
        // over.
        if (!PhotonNetwork.isMasterClient)
        {
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                GameController.instance.hud.menu.PlayerJoin(PhotonNetwork.playerList[i]);
                GameController.instance.friends.UpdateFriend(PhotonNetwork.playerList[i].userId, PhotonNetwork.playerList[i].name);
            }
            
        }
        else
        {
            GameController.instance.hud.menu.PlayerJoin(PhotonNetwork.player);
            GameController.instance.trade.PlayerJoin(PhotonNetwork.player);
        }

        // Both paths then add every other player to the in-game player list and the trade system.
        for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
        {
            GameController.instance.hud.playerList.PlayerJoin(PhotonNetwork.otherPlayers[i]);
            GameController.instance.trade.PlayerJoin(PhotonNetwork.otherPlayers[i]);
        }

        // Joining a room whose game is already running starts the game locally and checks the
        // host's portal.
        if ((bool)PhotonNetwork.room.customProperties["started"])
        {
            GameController.instance.StartGame();
            GameController.instance.town.hostPortal.CheckHostForPortal();
        }

        GameController.instance.server.GetTime(PhotonNetwork.player);

        // Only the player whose userId matches the uid stored by JoinFriendGame gets a friend
        // check.
        if (friendGame != string.Empty)
        {
            for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
            {
                if (PhotonNetwork.otherPlayers[i].userId == friendGame)
                {
                    GameController.instance.server.FriendCheck(PhotonNetwork.otherPlayers[i]);
                }
            }
        }

        friendGame = string.Empty;
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        StartCoroutine(PlayerJoined(newPlayer));
    }

    IEnumerator PlayerJoined(PhotonPlayer player)
    {
        // The one-second delay runs before the join is announced and the newcomer is added to the
        // menu, friends, player list and trade.
        yield return wait;
        GameController.instance.hud.menu.PlayerJoin(player);
        GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kJoinedText).Replace("%s",player.name),true);
        GameController.instance.friends.UpdateFriend(player.userId, player.name);
        GameController.instance.hud.playerList.PlayerJoin(player);
        GameController.instance.trade.PlayerJoin(player);
    }

    /// <summary>
    /// The room property is set before the server is told, so players joining afterwards see
    /// "started" as true in OnJoinedRoom.
    /// </summary>
    public void StartingGame()
    {
        roomProperties["started"] = true;
        PhotonNetwork.room.SetCustomProperties(roomProperties);
        GameController.instance.server.StartingGame();
    }

    void OnLeftRoom()
    {
        GameController.instance.hud.menu.Connected(false);
    }

    /// <summary>
    /// A random join failure falls back to creating a visible four-player room with the shared
    /// properties, so the player ends up hosting.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
        RoomOptions ro = new RoomOptions();
        ro.MaxPlayers = 4;
        ro.CustomRoomProperties = roomProperties;
        ro.CustomRoomPropertiesForLobby = lobbyProperties;
        ro.PublishUserId = true;
        PhotonNetwork.CreateRoom(null, ro, null);
    }

    void OnDisconnectedFromPhoton()
    {
        // The player list and "started" flag are reset on every disconnect. The rest only runs
        // while offlineMode is still false; Disconnect sets it to true right after requesting the
        // disconnect.
        players.Clear();
        roomProperties["started"] = false;
        if (!PhotonNetwork.offlineMode)
        {
            PhotonNetwork.offlineMode = true;
            GameController.instance.hud.menu.MainMenu();
            GameController.instance.hud.playerList.ClearList();
            needSync = false;
            GameController.instance.Reset();
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kLeftText).Replace("%s", otherPlayer.name), true);
        GameController.instance.hud.menu.Disconnected(otherPlayer.userId);
        
        // TagObject may not be a PlayerController; in that case Remove gets null and the list is
        // unchanged.
        players.Remove(otherPlayer.TagObject as PlayerController);
        // "started" here means a local player object exists. It controls game-over handling and
        // indicator removal.
        bool started = (GameController.instance.player != null);
        HandleDisconnectGameover(started);

        if (started)
        {
            GameController.instance.hud.playerIndicator.Remove(otherPlayer);
        }

        if (!otherPlayer.isLocal)
        {
            GameController.instance.hud.playerList.PlayerLeft(otherPlayer);
            GameController.instance.trade.PlayerLeft(otherPlayer);
        }

        // Zone reset and portal cleanup run last, after the UI has been updated for the departure.
        AssignNewMasterAndAttemptReset(otherPlayer);
    }

    /// <summary>
    /// Only the master client resets zones. If any listed player still reports the departed
    /// player's zone, nothing is reset. The old host portal is cleared for everyone in a started
    /// game.
    /// </summary>
    private void AssignNewMasterAndAttemptReset(PhotonPlayer otherPlayer)
    {
        if (GameController.instance.player == null) return; //Player hasn't started game, no need to reset

        if (PhotonNetwork.player.isMasterClient)
        {
            //check if no more players in zone. if so, reset it
            int otherZone = (int)otherPlayer.customProperties["zone"];

            bool needReset = true;
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                if ((int)PhotonNetwork.playerList[i].customProperties["zone"] == otherZone)
                {
                    needReset = false;
                    break;
                }
            }
            if (needReset)
            {
                GameController.instance.server.ResetZone(otherZone);
            }
        }

        GameController.instance.town.hostPortal.ClearOldHostPortal(otherPlayer.userId);
    }

    /// <summary>
    /// With one listed player, game over is raised locally only if that player is dead. With more,
    /// it is broadcast to all only when every listed player has a nonzero "dead" value. For
    /// example, dead values 1, 1, 0 mean someone is alive, so no game over.
    /// </summary>
    private void HandleDisconnectGameover(bool started)
    {
        //if player is dead and it is single player
        if (started && PhotonNetwork.playerList.Length == 1 && GameController.instance.player.dead)
        {
            GameController.instance.player.RPCGameOver();
        }
        //if game has started and player is the last man standing
        else if (started && PhotonNetwork.playerList.Length > 1)
        {
            bool lastMan = true;
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                if ((int)PhotonNetwork.playerList[i].customProperties["dead"] == 0)
                {
                    lastMan = false;
                    break;
                }
            }
            if (lastMan)
            {
                GameController.instance.player.PhotonView.RPC("RPCGameOver", PhotonTargets.All);
            }            
        }
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        // Only the client that became master restarts the enemies, so they run on one client.
        if (PhotonNetwork.isMasterClient)
        {
            GameController.instance.map.RestartEnemies();
        }
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        // Sprite refresh is skipped unless more than one controller is registered. The controller
        // is found through the changed player's TagObject.
        if (players.Count > 1)
        {
            PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
            PlayerController controller = (PlayerController)player.TagObject;
            if (controller != null)
            {
                controller.UpdateArmorSprite();
                controller.UpdateHelmSprite();
                controller.UpdateWeaponSprite();
                controller.UpdateShieldSprite();
            }
        }
    }

    /// <summary>
    /// Linear search of the room list by Photon player ID. It returns null when no ID matches; the
    /// hard cast throws if TagObject is not a PlayerController.
    /// </summary>
    public PlayerController FindPlayer(int id)
    {
        for(int i=0;i<PhotonNetwork.playerList.Length;i++)
        {
            if (PhotonNetwork.playerList[i].ID == id)
            {
                return (PlayerController)PhotonNetwork.playerList[i].TagObject;
            }
        }
        return null;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {

            // Only an online master client sets resumeWipe on pause. The background event is
            // logged only when no purchase screen is open and the player is in a zone of 0 or
            // above.
            if (!PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient == true)
            {
                if (!GameController.instance.hud.uiIap.IAPActive)
                {
                    if (GameController.instance.map.myCurrentZone >= 0)
                    {
                        MyAnalytics.LogFail("background", "background");
                    }
                }

                resumeWipe = true;
            }
        }
        else
        {
            if (!PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient == true)
            {
                // Any running clear is stopped first, so repeated resumes restart the four-second
                // window instead of stacking coroutines.
                if (wipeClear != null)
                {
                    StopCoroutine(wipeClear);
                }
                wipeClear = StartCoroutine(_WipeClear());
            }
        }
    }

    /// <summary>
    /// Clears resumeWipe four seconds after the app resumes, unless another resume restarts the
    /// timer.
    /// </summary>
    private IEnumerator _WipeClear()
    {
        yield return new WaitForSeconds(4f);
        resumeWipe = false;
    }


    
}
