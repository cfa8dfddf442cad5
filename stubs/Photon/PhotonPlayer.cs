// Stand-in for Photon PUN 1.x (PhotonPlayer, Room, FriendInfo): the players, room and friends this client can know of.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonPlayer
{
    public readonly bool isLocal;
    public readonly int ID;
    public string name = "";
    public object TagObject;

    internal PhotonPlayer(bool isLocal, int id)
    {
        this.isLocal = isLocal;
        ID = id;
        customProperties = new Hashtable();
    }

    public string userId { get; internal set; }
    public Hashtable customProperties { get; private set; }

    public bool isMasterClient
    {
        get { return isLocal && PhotonNetwork.isMasterClient; }
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Hashtable changed = Room.Merge(customProperties, propertiesToSet);
        if (!PhotonNetwork.offlineMode)
        {
            PhotonNetwork.Later(() => Host.Broadcast("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { this, changed } }));
        }
    }
}

public class Room
{
    internal Room(RoomOptions options)
    {
        customProperties = new Hashtable();
        if (options != null && options.CustomRoomProperties != null)
        {
            Merge(customProperties, options.CustomRoomProperties);
        }
    }

    public Hashtable customProperties { get; private set; }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet != null)
        {
            Merge(customProperties, propertiesToSet);
        }
    }

    // PUN's merge: string keys only; a null value removes the key. Returns a copy of what was set.
    internal static Hashtable Merge(Hashtable target, Hashtable source)
    {
        Hashtable copy = new Hashtable();
        foreach (KeyValuePair<object, object> entry in source)
        {
            if (entry.Key is string)
            {
                copy[entry.Key] = entry.Value;
                if (entry.Value == null)
                {
                    target.Remove(entry.Key);
                }
                else
                {
                    target[entry.Key] = entry.Value;
                }
            }
        }
        return copy;
    }
}

public class FriendInfo
{
    internal FriendInfo(string name)
    {
        Name = name;
    }

    public string Name { get; private set; }

    // Nobody else is online here: every friend looked up is offline, in no room.
    public string Room
    {
        get { return null; }
    }

    public bool IsInRoom
    {
        get { return Room != null; }
    }
}
