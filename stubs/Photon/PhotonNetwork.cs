// Stand-in for Photon PUN 1.x (PhotonNetwork): offline mode, and a loopback "cloud" in which this client is alone.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    enum State { Disconnected, Connecting, Master, Lobby, Busy, Joined }

    // Filled by the host: what PhotonNetwork.Instantiate finds by name (PUN loads it from Resources).
    public static Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();
    /// <summary>
    /// Kept but never read here, so logging does not change; in PUN it sets how much the client
    /// logs.
    /// </summary>
    public static PhotonLogLevel logLevel;
    public static AuthenticationValues AuthValues;

    static bool offline;
    static State state;
    static string gameVersion;
    static int lastViewId;
    static readonly List<Action> later = new List<Action>();
    static readonly List<GameObject> instantiated = new List<GameObject>();

    static PhotonNetwork()
    {
        Host.Tick += Deliver;
        Host.Cleared += Reset;
        Reset();
    }

    public static PhotonPlayer player { get; private set; }
    public static Room room { get; private set; }
    public static List<FriendInfo> Friends { get; private set; }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
            {
                return;
            }
            if (value && state != State.Disconnected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            offline = value;
            room = null;
            if (value)
            {
                // PUN calls OnConnectedToMaster at once when offline mode is switched on; here the
                // message waits for the next tick.
                Later(() => { if (offline) Host.Broadcast("OnConnectedToMaster"); });
            }
        }
    }

    public static bool connected
    {
        get { return offline || state >= State.Master; }
    }

    public static bool isMasterClient
    {
        get { return offline || state == State.Joined; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return new PhotonPlayer[] { player }; }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return new PhotonPlayer[0]; }
    }

    public static bool ConnectToBestCloudServer(string gameVersion)
    {
        if (offline || state != State.Disconnected)
        {
            return false;
        }
        PhotonNetwork.gameVersion = gameVersion;
        return Reconnect();
    }

    public static bool Reconnect()
    {
        if (offline || state != State.Disconnected || gameVersion == null)
        {
            return false;
        }
        state = State.Connecting;
        // No authentication service runs here: it lets everyone in and returns no data.
        Later(() =>
        {
            if (state != State.Connecting) return;
            string id = AuthValues == null ? null : AuthValues.UserId;
            player.userId = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id;
            if (AuthValues != null) Host.Broadcast("OnCustomAuthenticationResponse", new Dictionary<string, object>());
        });
        Later(() =>
        {
            if (state != State.Connecting) return;
            state = State.Master;
            Host.Broadcast("OnConnectedToMaster");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (!offline && state == State.Disconnected)
        {
            return;
        }
        Room left = room;
        offline = false;
        state = State.Disconnected;
        room = null;
        Later(() =>
        {
            if (left != null)
            {
                // Leaving a room removes what this client network-instantiated (PUN's autoCleanUpPlayerObjects).
                foreach (GameObject go in instantiated)
                {
                    if (go != null) UnityEngine.Object.Destroy(go);
                }
                instantiated.Clear();
                Host.Broadcast("OnLeftRoom");
            }
            Host.Broadcast("OnDisconnectedFromPhoton");
        });
    }

    public static bool JoinLobby()
    {
        return state == State.Master && Ask(() =>
        {
            state = State.Lobby;
            Host.Broadcast("OnJoinedLobby");
        });
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers)
    {
        // No other client has a room open, so there is nothing to match.
        return Ask(() => Host.Broadcast("OnPhotonRandomJoinFailed", new object[] { new object[] { (short)32760, "No match found" } }));
    }

    public static bool JoinRoom(string roomName)
    {
        // The only room that could exist is one this client is in, and it is in none.
        return Ask(() => Host.Broadcast("OnPhotonJoinRoomFailed", new object[] { new object[] { (short)32758, "Game does not exist" } }));
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Ask(() =>
        {
            room = new Room(roomOptions);
            state = State.Joined;
            Host.Broadcast("OnCreatedRoom");
            Host.Broadcast("OnJoinedRoom");
        });
    }

    public static bool FindFriends(string[] friendsToFind)
    {
        return Ask(() =>
        {
            Friends = new List<FriendInfo>();
            foreach (string id in friendsToFind)
            {
                Friends.Add(new FriendInfo(id));
            }
            Host.Broadcast("OnUpdatedFriendList");
        });
    }

    public static void SetPlayerCustomProperties(Hashtable customProps)
    {
        player.SetCustomProperties(customProps);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null)
    {
        return Spawn(prefabName, position, rotation, player, data);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null)
    {
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return Spawn(prefabName, position, rotation, null, data);
    }

    /// <summary>
    /// Destroys any object without checks; PUN instead logs an error and keeps an object that has
    /// no PhotonView or that this client may not remove.
    /// </summary>
    public static void Destroy(GameObject targetGo)
    {
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    internal static void Later(Action action)
    {
        later.Add(action);
    }

    // A request to the master server: answered on the next frame, as the network would.
    static bool Ask(Action answer)
    {
        // In offline mode every request here returns false, where PUN creates or joins a local
        // offline room at once.
        if (offline || (state != State.Master && state != State.Lobby))
        {
            return false;
        }
        State back = state;
        state = State.Busy;
        Later(() =>
        {
            if (state != State.Busy) return;
            state = back;
            answer();
        });
        return true;
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer owner, object[] data)
    {
        GameObject prefab;
        if (!offline && room == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }
        if (!PrefabCache.TryGetValue(prefabName, out prefab) || prefab == null || prefab.GetComponentsInChildren<PhotonView>(true).Length == 0)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". No such prefab with a PhotonView.");
            return null;
        }
        // PUN also sends OnPhotonInstantiate to the scripts on the new object, and no such message
        // is sent here.
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
        {
            // IDs here count up from 1 over all objects; PUN gives each player a block of them,
            // the player's ID times 1000 plus a counter.
            view.viewID = ++lastViewId;
            view.owner = owner;
            // Sent over the network in PUN, so the caller may reuse its array.
            view.instantiationData = data == null ? null : (object[])data.Clone();
        }
        instantiated.Add(go);
        return go;
    }

    static void Deliver()
    {
        if (later.Count == 0)
        {
            return;
        }
        Action[] now = later.ToArray();
        later.Clear();
        foreach (Action action in now)
        {
            action();
        }
    }

    static void Reset()
    {
        offline = false;
        state = State.Disconnected;
        gameVersion = null;
        lastViewId = 0;
        room = null;
        Friends = null;
        AuthValues = null;
        logLevel = PhotonLogLevel.ErrorsOnly;
        player = new PhotonPlayer(true, 1);
        later.Clear();
        instantiated.Clear();
        PrefabCache.Clear();
    }
}
