// Stand-in for Photon PUN classic and its cloud (outside library): an in-process loopback where connecting, lobbies and rooms work for the one local player.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The operations answer like the cloud would with nobody else playing: no room exists to join,
/// a created room holds only the local player (its master client), and no second player comes.
/// Each answer is a callback delivered by name to every live MonoBehaviour on the next frame.
/// </summary>
public static class PhotonNetwork
{
    /// <summary>Stand-in hook for tests: while set, connecting fails with OnFailedToConnectToPhoton.</summary>
    public static bool LoopbackConnectFails;

    const short NoMatchFound = 32760;
    const short GameDoesNotExist = 32758;

    static readonly List<Action> s_queue = new List<Action>();
    static ConnectionState s_state = ConnectionState.Disconnected;
    static bool s_insideLobby;
    static Room s_room;
    static readonly PhotonPlayer s_player = new PhotonPlayer();
    static readonly NetworkingPeer s_peer = new NetworkingPeer();

    public static bool autoJoinLobby { get; set; } = true;
    public static bool automaticallySyncScene { get; set; }
    public static bool autoCleanUpPlayerObjects { get; set; } = true;
    public static bool CrcCheckEnabled { get; set; }
    public static int QuickResends { get; set; }
    public static PhotonLogLevel logLevel { get; set; }

    public static NetworkingPeer networkingPeer
    {
        get { return s_peer; }
    }

    public static ConnectionState connectionState
    {
        get { return s_state; }
    }

    public static bool connected
    {
        get { return s_state == ConnectionState.Connected; }
    }

    public static bool insideLobby
    {
        get { return s_insideLobby; }
    }

    public static Room room
    {
        get { return s_room; }
    }

    public static bool isMasterClient
    {
        get { return s_room != null; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return s_room != null ? new[] { s_player } : new PhotonPlayer[0]; }
    }

    public static string playerName
    {
        get { return s_player.NickName; }
        set { s_player.NickName = value; }
    }

    public static bool ConnectToBestCloudServer(string gameVersion)
    {
        return Connect();
    }

    /// <summary>
    /// The region and game version are ignored, unlike PUN, which connects to the master server of
    /// the given region and separates players by game version.
    /// </summary>
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        return Connect();
    }

    public static void Disconnect()
    {
        if (s_state == ConnectionState.Disconnected || s_state == ConnectionState.Disconnecting)
        {
            return;
        }
        s_state = ConnectionState.Disconnecting;
        Later(() =>
        {
            s_state = ConnectionState.Disconnected;
            s_insideLobby = false;
            s_room = null;
            Send("OnDisconnectedFromPhoton");
        });
    }

    public static bool JoinLobby()
    {
        if (!connected || s_room != null)
        {
            return false;
        }
        Later(() =>
        {
            if (connected && s_room == null)
            {
                s_insideLobby = true;
                Send("OnJoinedLobby");
            }
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        // Fails every time, unlike the cloud, which puts the player in an open room if one exists.
        return Fail("OnPhotonRandomJoinFailed", NoMatchFound, "No match found");
    }

    public static bool JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers,
        MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        Debug.Log("[Photon] JoinRandomRoom " + sqlLobbyFilter);
        return Fail("OnPhotonRandomJoinFailed", NoMatchFound, "No match found");
    }

    public static bool JoinRoom(string roomName)
    {
        // Fails every time, unlike the cloud, which joins the named room if it exists and has
        // space.
        return Fail("OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist");
    }

    /// <summary>
    /// The name, options and lobby are ignored: no MaxPlayers or custom properties are kept on the
    /// Room, unlike PUN.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || s_room != null)
        {
            return false;
        }
        Later(() =>
        {
            if (connected && s_room == null)
            {
                s_insideLobby = false;
                s_room = new Room();
                Send("OnCreatedRoom");
                Send("OnJoinedRoom");
            }
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (s_room == null)
        {
            return false;
        }
        Later(() =>
        {
            s_room = null;
            Send("OnLeftRoom");
            Later(ReachMaster);
        });
        return true;
    }

    public static void LoadLevel(string levelName)
    {
        // Only loads the scene locally; automaticallySyncScene has no effect here, unlike PUN.
        SceneManager.LoadScene(levelName);
    }

    static bool Connect()
    {
        if (s_state != ConnectionState.Disconnected)
        {
            return false;
        }
        s_state = ConnectionState.Connecting;
        Later(() =>
        {
            if (s_state != ConnectionState.Connecting)
            {
                return;
            }
            if (LoopbackConnectFails)
            {
                s_state = ConnectionState.Disconnected;
                Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                return;
            }
            s_state = ConnectionState.Connected;
            ReachMaster();
        });
        return true;
    }

    static void ReachMaster()
    {
        if (!connected || s_room != null)
        {
            return;
        }
        if (autoJoinLobby)
        {
            s_insideLobby = true;
            Send("OnJoinedLobby");
        }
        else
        {
            Send("OnConnectedToMaster");
        }
    }

    static bool Fail(string callback, short code, string message)
    {
        if (!connected || s_room != null)
        {
            return false;
        }
        Later(() => Send(callback, new object[] { code, message }));
        return true;
    }

    static void Later(Action action)
    {
        s_queue.Add(action);
        Engine.FrameStarted -= Deliver;
        Engine.FrameStarted += Deliver;
    }

    static void Deliver()
    {
        List<Action> due = s_queue.ToList();
        s_queue.Clear();
        foreach (Action action in due)
        {
            action();
        }
        if (s_queue.Count == 0)
        {
            Engine.FrameStarted -= Deliver;
        }
    }

    static void Send(string callback, object arg = null)
    {
        Debug.Log("[Photon] " + callback);
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (behaviour != null)
            {
                Engine.Message(behaviour, callback, arg);
            }
        }
    }
}

public static class SceneManagerHelper
{
    public static string ActiveSceneName
    {
        get { return SceneManager.GetActiveScene().name; }
    }
}
