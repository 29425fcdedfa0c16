/*
 * Drives Photon PUN connection and matchmaking as a persistent singleton, choosing how to find a
 * room from GameManager's MatchmakingType. StartPhotonMatch applies network settings and connects
 * or joins the lobby. With autoJoinLobby on, OnJoinedLobby calls JoinRoom, which picks random,
 * ranked, challenge or friendly matchmaking. Failed random joins and overfull rooms route to
 * HandleCouldntFindMatch, which creates a room, widens the ranked search range, or retries the
 * friendly room. Ranked and challenge rooms live in an SQL lobby where C0 holds points, C1 the
 * group and C2 the challenge pool id, and AlreadyTriedMatchAttempts counts widened retries. Events
 * let other code react to connection changes.
 */
using Photon;
using System;
using System.Collections;
using UnityEngine;
using Warzone.Systems;

public class NetLauncher : Photon.PunBehaviour
{
    public static NetLauncher Instance
    {
        get;
        set;
    }

    /// <summary>
    /// Photon expects a byte, so GameManager's int count is cast here; only its low eight bits are
    /// kept.
    /// </summary>
    private byte MaxPlayersPerRoom
    {
        get {
            return (byte) GameManager.Instance.MaxPlayerPerRoom;
        }
    }

    private MatchmakingType CurrentMatchmakingType
    {
        get
        {
            return GameManager.Instance.MatchmakingType;
        }
    }
    /// <summary>
    /// Passed to the accept timer started when a non-host tries to join a friendly battle room.
    /// </summary>
    public int WaitTimeBeforeCancellingAcceptedFriendlyBattle;
    public DisconnectType LastDisconnectType;

    /// <summary>
    /// Reset to 0 when ranked or challenge matchmaking starts, and incremented on each widened
    /// retry.
    /// </summary>
    private int AlreadyTriedMatchAttempts;
    public int ChallengePointRangeIncreasePerAttempt = 10;
    public PhotonLogLevel logLevel = PhotonLogLevel.Informational;

    #region Events

    /// <summary>
    /// Each event starts with an empty handler so it can be invoked without a null check when
    /// nobody has subscribed.
    /// </summary>
    public event Action OnLobbyJoined = () => { };
    public event Action OnPhotonConnectFailed = () => { };
    public event Action OnPhotonConnectedToMaster = () => { };
    public event Action OnSelfDisconnectedFromPhoton = () => { };
    public event Action OnOtherPlayerDisconnected = () => { };

    #endregion Events

    /// <summary>
    /// The static flag means the Photon settings are applied once per run. autoJoinLobby ends up
    /// true, which makes a finished connection join the lobby and reach OnJoinedLobby. Player
    /// objects are not cleaned up automatically when their owner leaves.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }

        if (!isPhotonInitialized)
        {
            PhotonNetwork.logLevel = logLevel;
            PhotonNetwork.autoJoinLobby = false;
            PhotonNetwork.automaticallySyncScene = true;
            PhotonNetwork.autoJoinLobby = true;
            PhotonNetwork.autoCleanUpPlayerObjects = false;
            isPhotonInitialized = true;
        }
    }

    private Warzone.Systems.Stopwatch FriendlyBattleAcceptTimer;
    // Update is called once per frame
    void Update()
    {
        if (FriendlyBattleAcceptTimer != null)
        {
            if(FriendlyBattleAcceptTimer.IsRunning)
                FriendlyBattleAcceptTimer.UpdateTime();
        }
    }


    private void OnDestroy()
    {
        
        // Only the registered instance clears Instance, so destroying a duplicate leaves the live
        // singleton in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Entry point once in the lobby. Ranked search starts at range 0 around the player's trophies.
    /// Challenge search always uses 0 points. In a friendly battle, the host creates the room named
    /// by RoomId, while the guest starts the accept timer and joins that name.
    /// </summary>
    public void JoinRoom()
    {
        SetLocalPlayerName("Guest");
        LastDisconnectType = DisconnectType.None;
        Debug.Log("NetLauncher: CurrentMatchmakingType: " + CurrentMatchmakingType.ToString());
        switch (CurrentMatchmakingType)
        {
            case MatchmakingType.Random:
                FindRandomMatch();
                break;
            case MatchmakingType.ByTrophyRanking:
                int myPlayerTrophyCount = GlobalAppData.instance.playerProfile.trophies;
                AlreadyTriedMatchAttempts = 0;
                FindSpecifiedMatch(0, myPlayerTrophyCount, MatchmakingGroup.Default);
                break;
            case MatchmakingType.MatchForChallenge:
                int myPlayerChallengePointCount = 0;
                AlreadyTriedMatchAttempts = 0;
                FindSpecifiedMatch(0, myPlayerChallengePointCount, MatchmakingGroup.Challenge);
                break;
            case MatchmakingType.MatchWithFriend:
                Debug.Log("NetLauncher: Match with friendly battle");
                if (GameManager.Instance.CurrentFriendlyBattleConfig.IsHost)
                {
                    CreateRoomForFriendlyBattle(GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
                }
                else
                {
                    Debug.Log("NetLauncher: Starting trying to find room for FriendlyBattle");
                    FriendlyBattleAcceptTimer = new Stopwatch();
                    FriendlyBattleAcceptTimer.Start(WaitTimeBeforeCancellingAcceptedFriendlyBattle);
                    FriendlyBattleAcceptTimer.OnTimeIsUp += HandleFriendlyBattleAcceptWaitTimeOver;
                    Debug.LogError("RoomId is :" + GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
                    FindMatchForFriendlyBattle(GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
                }
                break;
            default:
                break;
        }
        
    }

    private static void FindRandomMatch()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    /// <summary>
    /// Builds an SQL lobby filter with strict bounds. For example, 1200 trophies with a range of 20
    /// give (1180 &lt; C0 AND C0 &lt;1220), which matches rooms holding 1181 to 1219. Challenge
    /// searches also require C2 to equal the pool id, with a null id treated as empty and any
    /// double quotes doubled so the id stays inside the quoted literal.
    /// </summary>
    private void FindSpecifiedMatch(int range, int comparedValue, MatchmakingGroup group)
    {
        ProfileData profile = GlobalAppData.instance.playerProfile;

        int minValue = comparedValue - range;
        int maxValue = comparedValue + range;

        Debug.Log($"Trying to find match in range: {minValue} - {maxValue}");

        TypedLobby wzoneLobby = new TypedLobby(
            name: "WarzoneLobby",
            type: LobbyType.SqlLobby);
        string sqlLobbyFilter = string.Empty;
        sqlLobbyFilter = $"({minValue} < C0 AND C0 <{maxValue}) AND ";
        sqlLobbyFilter += $"(C1 = \"{group.ToString()}\")";
        if (group == MatchmakingGroup.Challenge)
        {
            string challengeMatchPoolId = GameManager.Instance.CurrentMatchConfig.ChallengeMatchPoolId;
            sqlLobbyFilter += $" AND ( C2 = \"{(challengeMatchPoolId ?? string.Empty).Replace("\"", "\"\"")}\")";
        }
        // FillRoom prefers rooms that already have players. The lobby name and type must match
        // those used by CreateRoomForRankedMatch for the filter to see its rooms.
        PhotonNetwork.JoinRandomRoom(
            expectedCustomRoomProperties: null,
            expectedMaxPlayers: MaxPlayersPerRoom,
            matchingType: MatchmakingMode.FillRoom,
            typedLobby: wzoneLobby,
            sqlLobbyFilter: sqlLobbyFilter,
            expectedUsers: null);
    }

    private void FindMatchForFriendlyBattle(string roomId)
    {
        Debug.Log($"NetLauncher: Trying to find room for friendly battle with id: " + roomId);
        PhotonNetwork.JoinRoom(roomId);
    }

    /// <summary>
    /// Reached after a failed random or filtered join and after leaving an overfull room. Random
    /// matchmaking falls back to creating a room. Ranked matchmaking widens by the configured
    /// trophy step and challenge matchmaking by ChallengePointRangeIncreasePerAttempt. A friendly
    /// guest retries the same room.
    /// </summary>
    private void HandleCouldntFindMatch()
    {
        switch (CurrentMatchmakingType)
        {
            case MatchmakingType.Random:
                CreateRoomForRandomMatch();
                break;
            case MatchmakingType.ByTrophyRanking:
                int myPlayerTrophyCount = GlobalAppData.instance.playerProfile.trophies;
                AttemptToMatchByPointsOrCreate(myPlayerTrophyCount, GlobalAppData.instance.globalVariableDictionary.getTrophyRangeIncreasePerAttempt(), MatchmakingGroup.Default);
                break;
            case MatchmakingType.MatchForChallenge:
                int myPlayerChallengePointCount = 0;
                AttemptToMatchByPointsOrCreate(myPlayerChallengePointCount, ChallengePointRangeIncreasePerAttempt, MatchmakingGroup.Challenge);
                break;
            case MatchmakingType.MatchWithFriend:
                if (!GameManager.Instance.CurrentFriendlyBattleConfig.IsHost)
                {
                    FindMatchForFriendlyBattle(GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
                }
                else
                {
                    Debug.LogError("NetLauncher: Couldn't create room for friendly battle!");
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each failure re-enters here through OnPhotonRandomJoinFailed. For example, with a step of 50
    /// and a maximum of 3 attempts, searches use ranges of 50, 100 and 150. The next failure
    /// creates a ranked room whose C0 is the player's own points.
    /// </summary>
    private void AttemptToMatchByPointsOrCreate(int playerPoints, int rangeIncreaseFactor, MatchmakingGroup group)
    {
        if (AlreadyTriedMatchAttempts < GlobalAppData.instance.globalVariableDictionary.getMaxMatchAttempts())
        {
            AlreadyTriedMatchAttempts++;
            int rangeNeeded = AlreadyTriedMatchAttempts * rangeIncreaseFactor;
            FindSpecifiedMatch(rangeNeeded, playerPoints, group);           
        }
        else
        {
            CreateRoomForRankedMatch(playerPoints, group);
        }
    }

    public void CreateRoomForRandomMatch()
    {
        string roomName = GenerateRoomName();
        // Created without lobby properties and in the default lobby, which is where the plain
        // JoinRandomRoom call looks.
        PhotonNetwork.CreateRoom(roomName, new RoomOptions { MaxPlayers = MaxPlayersPerRoom }, null);
    }

    private void CreateRoomForRankedMatch(int playerPoints, MatchmakingGroup group)
    {
        SetLocalPlayerName("Host");
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = MaxPlayersPerRoom;
        // Properties must be listed as lobby-visible for the SQL filter to compare them; challenge
        // rooms also expose C2.
        string[] roomPropsInLobby = new string[] { "C0", "C1" };
        if (group == MatchmakingGroup.Challenge)
        {
            roomPropsInLobby = new string[] { "C0",
                        "C1",
                        "C2"
            };
        }
        roomOptions.CustomRoomPropertiesForLobby = roomPropsInLobby;

        TypedLobby wzoneLobby = new TypedLobby(
            name: "WarzoneLobby",
            type: LobbyType.SqlLobby);

        string roomName = GenerateRoomName();
        // C1 stores the group's name as a string, matching the quoted comparison used in
        // FindSpecifiedMatch.
        roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable {
                {"C0", playerPoints },
                {"C1", group.ToString() }
            };
        if (group == MatchmakingGroup.Challenge)
        {
            roomOptions.CustomRoomProperties["C2"] = GameManager.Instance.CurrentMatchConfig.ChallengeMatchPoolId;
        }
        PhotonNetwork.CreateRoom(roomName, roomOptions, wzoneLobby);
    }

    /// <summary>
    /// The room is named by the shared RoomId so the guest's JoinRoom call with that id can find
    /// it. It is created in the default lobby.
    /// </summary>
    public void CreateRoomForFriendlyBattle(string roomId)
    {
        SetLocalPlayerName("Host");
        Debug.LogError($"NetLauncher: Creating room for friendly battle with id: {roomId}");
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = MaxPlayersPerRoom;
        string roomName = roomId;
        PhotonNetwork.CreateRoom(roomName, roomOptions, null);
    }

    #region Connection

    /// <summary>
    /// Start the connection process.
    /// - If already connected, we attempt joining the lobby
    /// - if not yet connected, Connect this application instance to Photon Cloud Network
    /// </summary>
    public void StartPhotonMatch()
    {
        // Settings from the global dictionary are reapplied on every start, before any connection
        // attempt.
        InitializePhotonConfiguration();
        if (!PhotonNetwork.connected)
        {
            Connect();
        }
        else
        {
            if (!PhotonNetwork.insideLobby) 
            {
                PhotonNetwork.JoinLobby();
            }
        }
    }

    /// <summary>
    /// The matchmaking version string is passed as Photon's game version, so only clients using the
    /// same string can meet. Region types connect to their fixed region, and unknown types fall
    /// back to the best region.
    /// </summary>
    private void Connect()
    {
        string matchmakingVersion = AlmeliaUtility.GetMatchmakingVersionAsString();
        var connectType = GetPhotonConnectType();
        switch (connectType)
        {
            case PhotonConnectType.Best:
                PhotonNetwork.ConnectToBestCloudServer(matchmakingVersion);
                break;
            case PhotonConnectType.Eu:
            case PhotonConnectType.Asia:
            case PhotonConnectType.Sa:
            case PhotonConnectType.Can:
            case PhotonConnectType.Au:
            case PhotonConnectType.Us:
                var connectRegionCode = GetRegionCodeForConnectType(connectType);
                PhotonNetwork.ConnectToRegion(connectRegionCode, matchmakingVersion);
                break;
            default:
                Debug.LogError($"NetLauncher: Unhandled PhotonConnectType {connectType.ToString()}. Will use best region.");
                PhotonNetwork.ConnectToBestCloudServer(matchmakingVersion);
                break;
        }
        SetLocalPlayerName("Guest");
    }

    /// <summary>
    /// Can maps to Photon's cae code. Best and unknown values log a warning and return us, although
    /// Connect only calls this for the region cases.
    /// </summary>
    CloudRegionCode GetRegionCodeForConnectType(PhotonConnectType connectType)
    {
        switch (connectType)
        {
            case PhotonConnectType.Us:
                return CloudRegionCode.us;
            case PhotonConnectType.Eu:
                return CloudRegionCode.eu;
            case PhotonConnectType.Asia:
                return CloudRegionCode.asia;
            case PhotonConnectType.Sa:
                return CloudRegionCode.sa;
            case PhotonConnectType.Can:
                return CloudRegionCode.cae;
            case PhotonConnectType.Au:
                return CloudRegionCode.au;
            case PhotonConnectType.Best:
            default:
                Debug.LogWarning($"NetLauncher: Cannot cast PhotonConnectType '{connectType.ToString()}' to a CloudRegionCode.");
                return CloudRegionCode.us;
        }
    }

    PhotonConnectType GetPhotonConnectType()
    {
        return GlobalAppData.instance.globalVariableDictionary.GetPhotonConnectType();
    }

    #endregion Connection

    #region Photon Lifecycle Events

    /// <summary>
    /// Runs after the automatic lobby join on connect or after JoinLobby in StartPhotonMatch. It
    /// raises the event before matchmaking starts.
    /// </summary>
    public override void OnJoinedLobby()
    {
        OnLobbyJoined();
        JoinRoom();
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("Join random room failed.");
        HandleCouldntFindMatch();
    }

    /// <summary>
    /// Retries the same room id whenever a friendly battle config is set, for example while the
    /// host has not yet created the room. The accept timer started in JoinRoom is what ends the
    /// wait by cancelling the battle.
    /// </summary>
    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Join room failed.");
        if (GameManager.Instance.CurrentFriendlyBattleConfig != null)
        {
            FindMatchForFriendlyBattle(GameManager.Instance.CurrentFriendlyBattleConfig.RoomId);
        }
    }

    /// <summary>
    /// An overfull room is left and matchmaking falls back. Otherwise the master client, which is
    /// usually the room's creator, plays Player1 and every other client plays Player2.
    /// </summary>
    public override void OnJoinedRoom()
    {
        Debug.Log("NetLauncher: Successfully joined Room");
        
        if(PhotonNetwork.room.PlayerCount > MaxPlayersPerRoom)
        {
            Debug.Log(PhotonNetwork.room.PlayerCount + " " + MaxPlayersPerRoom);
            LeaveRoom();
            HandleCouldntFindMatch();
        }
        else if (PhotonNetwork.isMasterClient)
        {
            GameManager.Instance.LocalPlayerFaction = PlayerSlot.Player1;
        }
        else
        {
            GameManager.Instance.LocalPlayerFaction = PlayerSlot.Player2;
        }
    }
    
    /// <summary>
    /// Only the master client reports a full room, but every client passes the new player count to
    /// GameManager.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Debug.Log("OnPhotonPlayerConnected() " + newPlayer.NickName); // not seen if you're the player connecting
        if (PhotonNetwork.playerList.Length == MaxPlayersPerRoom)
        {
            if (PhotonNetwork.isMasterClient)
                GameManager.Instance.HandleRoomFull();
        }
        GameManager.Instance.HandlePlayerJoined(PhotonNetwork.playerList.Length);
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// Leaving a room also drops the Photon connection, so the next match has to go through
    /// StartPhotonMatch again.
    /// </summary>
    public override void OnLeftRoom()
    {
        PhotonNetwork.Disconnect();
    }

    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    public override void OnCreatedRoom()
    {
        Debug.Log("NetLauncher: OnCreatedRoom() was called by PUN");
    }

    /// <summary>
    /// Marked Self on every disconnect, including the one that follows OnLeftRoom.
    /// </summary>
    public override void OnDisconnectedFromPhoton()
    {
        Debug.Log("NetLauncher: OnDisconnectedFromPhoton() was called by PUN");
        LastDisconnectType = DisconnectType.Self;
        OnSelfDisconnectedFromPhoton();
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("NetLauncher: OnConnectedToMaster() was called by PUN");
        OnPhotonConnectedToMaster();
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.Log("NetLauncher: Failed to connect to photon.");
        OnPhotonConnectFailed();
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer leavingPlayer)
    {
        LastDisconnectType = DisconnectType.Other;
        OnOtherPlayerDisconnected();
    }

    public bool GetIsConnected()
    {
        return PhotonNetwork.connectionState == ConnectionState.Connected;
    }
    #endregion Photon Lifecycle Events

    /// <summary>
    /// Only the master client may change room visibility. A hidden room no longer appears to random
    /// joins, but its current players stay.
    /// </summary>
    public void CloseRoom()
    {
        if (PhotonNetwork.isMasterClient)
        {
            Debug.LogError("Making room invisible.");
            PhotonNetwork.room.IsVisible = false;
        }
    }

    /// <summary>
    /// A fresh GUID makes name collisions unlikely, and the appended game version tags the room
    /// name.
    /// </summary>
    private static string GenerateRoomName()
    {
        return Guid.NewGuid().ToString() + "Warzone" + GameVersion.GetGameVersionString();
    }

    #region FRIENDLY BATTLE

    /// <summary>
    /// Runs when the accept timer expires. The timer is stopped before the battle is cancelled.
    /// </summary>
    void HandleFriendlyBattleAcceptWaitTimeOver()
    {
        StopFriendlyBattleAcceptTimer();
        CancelFriendlyBattle();
    }

    /// <summary>
    /// Returns early when there is no timer, so repeated calls do nothing. Unsubscribing before
    /// dropping the reference keeps the old timer from calling back.
    /// </summary>
    public void StopFriendlyBattleAcceptTimer()
    {
        if (FriendlyBattleAcceptTimer == null)
            return;

        FriendlyBattleAcceptTimer.Stop();
        FriendlyBattleAcceptTimer.OnTimeIsUp -= HandleFriendlyBattleAcceptWaitTimeOver;
        FriendlyBattleAcceptTimer = null;
    }

    /// <summary>
    /// The backend cancel callbacks are empty, and the match is left and cleaned up at once without
    /// waiting for the request.
    /// </summary>
    void CancelFriendlyBattle()
    {
        BackendManager.Instance.ClanCancelFriendlyBattleRquest(GameManager.Instance.CurrentFriendlyBattleConfig.BattleId, (bool wasSuccess) =>
        {

        }, () => {

        });
        GameManager.Instance.LeaveMatch();
        GameManager.Instance.AfterMatchCleanup();
    }
    #endregion

    private void SetLocalPlayerName(string value)
    {
        PhotonNetwork.playerName = value;
        Debug.Log($"New photon player name is {value}");
    }

    /// <summary>
    /// Reads resend count, sent-count allowance and CRC checking from the global dictionary. All
    /// three are skipped when GlobalAppData or its dictionary is absent.
    /// </summary>
    private void InitializePhotonConfiguration()
    {
        GlobalVariableDictionary globalVariableDictionary = GlobalAppData.instance != null ? GlobalAppData.instance.globalVariableDictionary : null;
        if (globalVariableDictionary != null)
        {
            PhotonNetwork.QuickResends = globalVariableDictionary.GetCastedElement<int>("PhotonQuickResends");
            PhotonNetwork.networkingPeer.SentCountAllowance = globalVariableDictionary.GetCastedElement<int>("PhotonSentCountAllowance");
            PhotonNetwork.CrcCheckEnabled = globalVariableDictionary.GetCastedElement<bool>("PhotonCRCCheckEnabled");
        }
    }

    /// <summary>
    /// Shared by every instance, so the Photon settings in Awake are applied only once per run.
    /// </summary>
    static bool isPhotonInitialized = false;
}
