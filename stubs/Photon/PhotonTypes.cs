// Stand-in for Photon PUN 1.x (RoomOptions, AuthenticationValues, TypedLobby and enums) and ExitGames.Client.Photon.Hashtable.
using System;
using System.Collections.Generic;

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool PublishUserId;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType;
    public string AuthGetParameters;
    public string UserId;

    public void AddAuthParameter(string key, string value)
    {
        string separator = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
        AuthGetParameters = AuthGetParameters + separator + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value);
    }
}

/// <summary>
/// Empty here, unlike PUN's TypedLobby, which carries a lobby name and type.
/// </summary>
public class TypedLobby
{
}

public enum CustomAuthenticationType
{
    Custom
}

public enum DisconnectCause
{
    DisconnectByServerTimeout,
    DisconnectByClientTimeout
}

public enum MatchmakingMode
{
    RandomMatching
}

public enum PhotonLogLevel
{
    ErrorsOnly
}

namespace ExitGames.Client.Photon
{
    // A missing key reads as null, as in Photon's Hashtable.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }
}
