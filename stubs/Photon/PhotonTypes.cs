// Stand-in for Photon PUN classic (outside library): the plain value types, enums and attributes of its API.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
    }
}

public enum PhotonTargets
{
    All
}

public enum PhotonLogLevel
{
    Informational
}

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting
}

public enum DisconnectCause
{
    ExceptionOnConnect
}

public enum CloudRegionCode
{
    eu,
    us,
    asia,
    au,
    sa,
    cae
}

public enum LobbyType
{
    Default,
    SqlLobby
}

public enum MatchmakingMode
{
    FillRoom
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class TypedLobby
{
    public TypedLobby(string name, LobbyType type)
    {
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

/// <summary>The loopback room: only the local player is ever in it.</summary>
public class Room
{
    internal Room()
    {
    }

    public bool IsVisible { get; set; } = true;

    public int PlayerCount
    {
        get { return 1; }
    }
}

public class PhotonPlayer
{
    internal PhotonPlayer()
    {
    }

    public string NickName { get; set; }
}

public class NetworkingPeer
{
    public int SentCountAllowance { get; set; }
}

public class PhotonStream
{
}

public struct PhotonMessageInfo
{
}
