/*
 * Coordinates a match's lifecycle for the game and for the Photon network layer. Entry points such
 * as StartFriendlyBattle, StartChallenge, StartMultiplayerMatch, StartCampaignMission and
 * StartReplay fill CurrentMatchConfig, then either connect through NetLauncher or schedule
 * LoadArenaSP, usually showing the additive loading scene first. After the arena loads,
 * HandleLevelLoaded assigns the local slot and counts loaded players through an RPC. After the
 * match, PostMatchResult, AdjustPlayerTrophiesIfNecessary and AdjustChallengeStatus report results
 * to the backend, and AfterMatchCleanup clears the match state. Photon connection callbacks update
 * PhotonConnectStatus and forward player departures to Level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using Stratosphere;
using Photon;
using Warzone.Helper;

/// <summary>
/// Responsible for handling game state loosely as it relates to the network
/// </summary>
public class GameManager : Photon.PunBehaviour
{
    #region Members

    /// <summary>
    /// Scene names passed to SceneManager and PhotonNetwork; c_sceneLoading must stay equal to the
    /// literal loaded in GoToLoadMatchScene, because HideLoadScene finds that scene by this
    /// constant.
    /// </summary>
    public static readonly string c_sceneMainMenu = "IntroScene";
    public static readonly string c_sceneGamePlay = "OneVsOneMatch";
    public static readonly string c_sceneLoading = "LoadToMatchScene";
    public static readonly string c_campaign = "MissionMapScene";
    public static readonly string c_tutorialMenu = "TutorialScene";
    public static readonly string c_ReturnFromMatch = "ReturnFromMatch";

    /// <summary>
    /// Static, so the mode survives scene loads and is shared by every instance; each Start* path
    /// and MatchWithNPC overwrite it before loading an arena.
    /// </summary>
    public static bool IsSinglePlayer = true;
    public static bool AppliedReducedResolution;
    public MatchSessionRecorder MatchRecorder;
    public bool Restart;
    public MatchConfig CurrentMatchConfig;
    public MatchResult LastMatchResult;
    /// <summary>
    /// Raised by RPCPlayerLoadedLevel as each client reports its loaded level; reset to zero by
    /// LoadArena for multiplayer and by LeaveMatch.
    /// </summary>
    public int PlayerInMatchCount;

    public FriendlyBattleConfig CurrentFriendlyBattleConfig;
    public string LocalPlayerUserName;
    public bool InMatch;
    public MatchmakingType MatchmakingType;
    public PhotonConnectionStatus PhotonConnectStatus;
	public LoadToMatchConfig CurrentLoadToMatchConfig;

	private string heroID1;
    private string heroID2;

    /// <summary>
    /// Each event starts with an empty handler, so the class raises them directly without null
    /// checks even when nobody has subscribed.
    /// </summary>
    public event System.Action<int> OnPlayerInMatchCountChanged = (newPlayerCount) => { };
    public event System.Action<int> OnPlayerJoinedMatch = (newPlayerCount) => { };
    public event System.Action<string> OnPlayerLoadedScene = (sceneName) => { };
    public event System.Action OnPhotonLobbyJoined = () => { };
    public event System.Action<PhotonConnectionStatus> OnPhotonConnectStatusChanged = (newStatus) => { };

    public event System.Action OnMatchSceneLoaded = () => { };
    public event System.Action OnMenuLoaded = () => { };

    public event System.Action<string> OnTutorialMatchStarts = (matchId) => { };
    public event System.Action<string, bool> OnTutorialMatchEnds = (matchId, result) => { };
    public event System.Action<FriendlyBattleConfig> OnFriendlyBattleConfigChanged = (config) => { };

    public event System.Action<int> OnPlayerTrophiesAdjusted = (earnedTrophies) => { };

    public float MPAvailableStatusCheckRate = 10f; // in seconds
	public int MaxPlayerPerRoom = 2;

	#endregion

	private PlayerSlot localPlayerFaction;
	public PlayerSlot LocalPlayerFaction
	{
		get { return localPlayerFaction; }
		set { localPlayerFaction = value; }
	}

    public int PlayerCount
    {
        // Counts every player Photon lists in the current room, unlike PlayerInMatchCount, which
        // only counts players that finished loading the level.
        get { return PhotonNetwork.playerList.Length; }
    }

    public static GameManager Instance { get; private set; }
    public NPCDefinition MatchedNPC { get; private set; }

    public string ArenaName
    {
        get
        {
            // Needs CurrentMatchConfig to be set; reading this outside a match throws on the null
            // config.
            return GetLocalisedNameForGameMode(CurrentMatchConfig.GameMode);
        }
    }

    public static bool DEBUG_TutorialFinished
    {
        get
        {
            // True only when the profile has mission stats and they include the mission marked as
            // the end of the tutorial.
            string lastTutorialMission = GlobalAppData.instance.globalVariableDictionary.TutorialCompleteMission();
            return GlobalAppData.instance.playerProfile.campaignMissionStats != null &&
                GlobalAppData.instance.playerProfile.campaignMissionStats.ContainsKey(lastTutorialMission);
        }
    }

    public static bool IsMultiplayer
    {
        get { return !IsSinglePlayer; }
    }

    public bool MatchInProgress
    {
        // A match counts as in progress from the moment a Start* method sets CurrentMatchConfig
        // until AfterMatchCleanup clears it, which spans loading and post-match screens.
        get { return CurrentMatchConfig != null; }
    }

    //------------------
    //GameManager Methods
    //------------------
    private void Awake()
    {
        // The first instance claims the singleton and owns the recorder; later instances keep
        // Instance unchanged and never create a recorder.
        if (Instance == null) {
            Instance = this;
            MatchRecorder = new MatchSessionRecorder();
            MatchRecorder.Setup();
        }
    }

    private void Start()
    {
        // Needs NetLauncher.Instance to exist by the time Start runs; these handlers keep
        // PhotonConnectStatus current and relay player departures.
        NetLauncher.Instance.OnPhotonConnectFailed += HandleConnectionFailed;
        NetLauncher.Instance.OnPhotonConnectedToMaster += HandleConnectedToMaster;
        NetLauncher.Instance.OnSelfDisconnectedFromPhoton += HandleDisconnectedFromPhoton;
        NetLauncher.Instance.OnOtherPlayerDisconnected += HandleOtherPlayerDisconnectedFromPhoton;
        OnTutorialMatchStarts += AlmeliaDDNAManager.OnTutorialMatchStarted;
        OnTutorialMatchEnds += AlmeliaDDNAManager.OnTutorialMatchEnded;
    }

  
    private void OnDestroy()
    {
        OnTutorialMatchStarts -= AlmeliaDDNAManager.OnTutorialMatchStarted;
        OnTutorialMatchEnds -= AlmeliaDDNAManager.OnTutorialMatchEnded;

        // Only the instance that created the recorder has a non-null one, so only it tears the
        // recorder down.
        if (MatchRecorder != null)
        {
            MatchRecorder.Destroy();
        }

        if (Instance == this)
            Instance = null;
    }

	void HandleDisconnectedFromPhoton()
	{
        // A failed connection is usually followed by a disconnect; keeping ConnectionFailed here
        // stops that disconnect from hiding the failure from listeners.
        if (PhotonConnectStatus != PhotonConnectionStatus.ConnectionFailed)
        {
            PhotonConnectStatus = PhotonConnectionStatus.Disconnected;
        }

		OnPhotonConnectStatusChanged(PhotonConnectStatus);

        // Listeners see the new status before Level reacts to the local player leaving.
        HandleLeftMatch();
    }

    void HandleOtherPlayerDisconnectedFromPhoton()
    {
        HandleOtherPlayerLeftMatch();
    }

    void HandleLeftMatch()
    {
        // The Level check covers disconnects that arrive while a match is configured but its arena
        // scene isn't loaded yet.
        if(MatchInProgress && Level.Instance != null)
        {
            Level.Instance.HandlePlayerLeft(selfLeft: true);
        }
    }

    /// <summary>
    /// Level.Instance is null-checked here, as in HandleLeftMatch.
    /// </summary>
    void HandleOtherPlayerLeftMatch()
    {
        if(MatchInProgress && Level.Instance != null)
        {
            Level.Instance.HandlePlayerLeft(selfLeft: false);
        }
    }

    void HandleConnectedToMaster()
    {
		PhotonConnectStatus = PhotonConnectionStatus.Connected;
		OnPhotonConnectStatusChanged(PhotonConnectStatus);
    }

    void HandleConnectionFailed()
    {
        PhotonConnectStatus = PhotonConnectionStatus.ConnectionFailed;
		OnPhotonConnectStatusChanged(PhotonConnectStatus);
    }

    /// <summary>
    /// Loops forever once started, posting a heartbeat every 30 seconds whenever the app data and
    /// backend manager are available and skipping that tick when they aren't.
    /// </summary>
    private IEnumerator RunHeartbeat()
    {
        while (true)
        {
            if (GlobalAppData.instance != null)
            {
                BackendManager server = GlobalAppData.instance.GetBackendManager();

                if (server != null)
                {
                    server.PostHeartbeat(() =>
                    {
                        LogUtil.Info("[SSLog] Sent a heartbeat");
                    });
                }
            }
            yield return new WaitForSeconds(30f);
        }
    }

    //------------------
    //MATCH MANAGEMENT
    //------------------

    public void HandleMatchSceneLoaded()
    {
        // Same as FireOnMatchLoaded, but also marks InMatch, which HandleMatchSceneUnloaded
        // clears.
        OnMatchSceneLoaded();
        SoundManager.instance.StopMusic();
		InMatch = true;
    }

    public void HandleMatchSceneUnloaded()
    {
		InMatch = false;
    }
		
	private IEnumerator mpStatusCoroutine;

	public void StartFriendlyBattle(string battleId, GameMode mode, bool isHost)
	{
        // Must run first, because it creates CurrentMatchConfig, which the following lines change.
        SetupMatchForFriendlyBattle(battleId, mode, isHost);
        CurrentMatchConfig.UseTournamentSettings = true;
        IsSinglePlayer = false;
		Debug.Log("GameManager: Starting friendly battle.");

        MatchmakingType = MatchmakingType.MatchWithFriend;
		CurrentMatchConfig.IsFriendlyBattle = true;

		// Start connecting via photon to play the matches
		StartMultiplayerGame();
	}

	public void StartChallenge(ChallengeEventData eventData, int win, int loss)
	{
		// The challenge's game modes arrive as one colon-separated string; each element is parsed
		// into a GameMode and handed to the match config.
		List<string> gameModes = DeserializationHelper.DeserializeElementList(eventData.gameModes, ':');

		List<GameMode> modes = new List<GameMode>();

		foreach (var gameMode in gameModes)
		{
			var actualMode = EnumHelper.ParseValue<GameMode>(gameMode);
			modes.Add(actualMode);
		}

		MatchConfig config = MatchConfig.GetMatchConfig(modes, eventData, MatchType.Challenge);

        CurrentMatchConfig = config;
        CurrentMatchConfig.UseTournamentSettings = true;
		MatchmakingType = MatchmakingType.MatchForChallenge;

        IsSinglePlayer = false;
		Debug.Log("GameManager: Starting multiplayer game.");

		// Both the real and displayed NPC fallback waits use the challenge value; a range of 10
		// with a -5 center offset spreads the wait around it rather than fixing it.
		CurrentLoadToMatchConfig = new LoadToMatchConfig
		{
			UseMatchWithNPCFallback = true,
			WaitTime = GlobalAppData.instance.globalVariableDictionary.GetWaitTimeBeforeMatchingWithNPCInChallenge(),
			WaitTimeRange = 10f,
			WaitTimeCenterOffset = -5f,
			DisplayedWaitTime = GlobalAppData.instance.globalVariableDictionary.GetWaitTimeBeforeMatchingWithNPCInChallenge()
		};
		// The loading scene opens before the Photon connection starts, so it is visible while
		// matchmaking runs.
		GoToLoadMatchScene();

		// Start connecting via photon to play the matches
		StartMultiplayerGame();
	}

    public void StartMultiplayerMatch()
    {
		SetupMatchForArena();
        
        IsSinglePlayer = false;

        Instance.CurrentMatchConfig.PlayerWinStreakBeforeMatch = PlayerDataCollectorHandler.Instance.GetValueForEntry<int>("numCurrentMatchesWonInStreak");

        // Players with four or more multiplayer matches connect to Photon right away with the
        // standard NPC wait. Newer players get the separate wait value with no range and never
        // connect here, so the loading scene's NPC fallback is what matches them. In both cases
        // the displayed wait is the standard value.
        if (PlayerDataCollectorHandler.Instance.GetValueForEntry<int>("numMultiplayerMatchesPlayed") >= 4)
        {
            CurrentLoadToMatchConfig = new LoadToMatchConfig
            {
                UseMatchWithNPCFallback = true,
                WaitTime = GlobalAppData.instance.globalVariableDictionary.GetWaitTimeBeforeMatchingWithNPC(),
                WaitTimeRange = 2f,
                WaitTimeCenterOffset = 0f,
                DisplayedWaitTime = GlobalAppData.instance.globalVariableDictionary.GetWaitTimeBeforeMatchingWithNPC()
            };

            StartMultiplayerGame();
        }
        else
        {
            CurrentLoadToMatchConfig = new LoadToMatchConfig
            {
                UseMatchWithNPCFallback = true,
                WaitTime = GlobalAppData.instance.globalVariableDictionary.GetWaitTimeBeforeMatchingWithNPCNoobBucket(),
                WaitTimeRange = 0f,
                WaitTimeCenterOffset = 0f,
                DisplayedWaitTime = GlobalAppData.instance.globalVariableDictionary.GetWaitTimeBeforeMatchingWithNPC()
            };
        }

        GoToLoadMatchScene();
    }

	public void HandleRoomFull()
    {   
		// The arena loads two seconds later by method name, so LoadArenaMP must keep that name;
		// closing the room at once keeps anyone else from joining during the delay.
		Invoke("LoadArenaMP", 2f);
		NetLauncher.Instance.CloseRoom();
    }

    public void HandlePlayerJoined(int playerCount)
    {
        OnPlayerJoinedMatch(playerCount);
    }

	public void StartReplay(ReplayInfo replayData)
	{
		CurrentMatchConfig = MatchConfig.GetMatchConfig(replayData);
		// A replay loads straight away with no loading screen, as a single-player game.
		StartSinglePlayerGame(0f, false);
	}

	public void MatchWithNPC()
	{
		// Disconnects from Photon before asking for an NPC, so the NPC match runs offline as
		// single-player.
		LeaveMatch();

		BackendManager server = GlobalAppData.instance.GetBackendManager();
		server.FindNPCToPlayAgainst(challengeId: CurrentMatchConfig.ChallengeId, successCallback: (npcId, npcTrophies, npcPlayed, winStreak) =>
		{
			MatchedNPC = new NPCDefinition()
			{
				NPCId = npcId,
				Trophies = npcTrophies,
				Played = npcPlayed,
				WinStreakLength = winStreak
			};

			IsSinglePlayer = true;

			// Challenge matches keep their type so challenge reporting still applies; other
			// matches become MultiplayerVsNPC, which PostMatchResult uses to send the NPC id.
			if (CurrentMatchConfig.MatchType != MatchType.Challenge)
			{
				CurrentMatchConfig.MatchType = MatchType.MultiplayerVsNPC;
			}

			// Registered with the app's return-from-pause handling along with the value 10; when
			// it fires during a still single-player match, it destroys Player1's base.
			GlobalAppData.instance.SetAppReturnFromPauseAction(() =>
			{
				if (IsSinglePlayer)
				{
					Level.Instance.Player1.DestroyBase();
				}
			}, 10f);

			CurrentMatchConfig.IsVsNPCMatch = true;
			CurrentMatchConfig.EnemyInfo.WinStreakLength = MatchedNPC.WinStreakLength;
			CurrentMatchConfig.MatchedNPC = MatchedNPC;

			LoadArenaSP();
		});
	}

	public void StartCampaignMission(string missionId)
	{
		// Ignored while another match is configured, so a second request can't replace the running
		// match's config.
		if (CurrentMatchConfig != null)
		{
			return;
		}

		SetupMatchForCampaignMission(missionId);
		// Shows the loading screen and waits three seconds before loading the arena.
		StartSinglePlayerGame(3f, true);
	}

	/// <summary>
	/// Settings read by the loading scene for matchmaking; when UseMatchWithNPCFallback is true,
	/// the other fields set how long to wait before falling back to an NPC and what wait time to
	/// show.
	/// </summary>
	public struct LoadToMatchConfig
	{
		public bool UseMatchWithNPCFallback;
		public float WaitTime;
		public float WaitTimeRange;
		public float WaitTimeCenterOffset;
		public float DisplayedWaitTime;
	}

    public void StartSinglePlayerGame(float waitTimeBeforeGoToMatch, bool showLoadingScreen)
    {
        IsSinglePlayer = true;
        
        if (showLoadingScreen)
        {
			// All fields except the fallback flag keep their zero defaults, because single-player
			// has no matchmaking wait.
			CurrentLoadToMatchConfig = new LoadToMatchConfig
			{
				UseMatchWithNPCFallback = false,
			};
			GoToLoadMatchScene();
        }

        // Called by method name after the delay, so LoadArenaSP must keep that name.
        Invoke("LoadArenaSP", waitTimeBeforeGoToMatch);
    }

	private static void StartMultiplayerGame()
    {
        // Start connecting.
        NetLauncher.Instance.StartPhotonMatch();
    }

	private void SetupMatchForArena()
	{
		var arenaLevel = GlobalAppData.instance.getArenaLevel();
        // Arena matches use trophy-based matchmaking with a config built from the player's arena
        // level.
        MatchmakingType = MatchmakingType.ByTrophyRanking;
        CurrentMatchConfig = MatchConfig.GetMatchConfig(arenaLevel, MatchType.MultiPlayer);
	}

	private void SetupMatchForCampaignMission(string missionId)
	{
        List<string> tutorialMissions = GlobalAppData.instance.globalVariableDictionary.TutorialMissionIds();
        if (tutorialMissions.Contains(missionId))
        {
            CurrentMatchConfig = MatchConfig.GetMatchConfig(missionId, MatchType.SinglePlayer);
        }
        else
        {
            CurrentMatchConfig = MatchConfig.GetMatchConfig(missionId, MatchType.SinglePlayer);
        }

        CurrentMatchConfig.IsCampaignMatch = true;
	}

	private void SetupMatchForFriendlyBattle(string battleId, GameMode mode, bool isHost)
	{
		var sceneName = GetSceneNameForGameMode(mode);

        // Listeners are notified before CurrentMatchConfig is replaced, so at that moment they see
        // the new battle config but the previous match config.
        CurrentFriendlyBattleConfig = new FriendlyBattleConfig
		{
			RoomId = battleId,
			IsHost = isHost,
			GameMode = mode,
		};

        OnFriendlyBattleConfigChanged(CurrentFriendlyBattleConfig);

        CurrentMatchConfig = MatchConfig.GetMatchConfig(sceneName, mode, MatchType.MultiPlayer);
	}

	public void AfterMatchCleanup()
	{
		// Is this match part of a clan war?
        if (CurrentFriendlyBattleConfig != null)
        {
            // Battle was completed. Did local player win?
            if (LastMatchResult != null)
            {
                // Points decide the winner. The winner reports the result, and in a draw the host
                // does, so the guest does not report a draw.
                bool localPlayerWon = LastMatchResult.LocalPlayerBattlePoints > LastMatchResult.OtherPlayerBattlePoints;
                bool draw = LastMatchResult.LocalPlayerBattlePoints == LastMatchResult.OtherPlayerBattlePoints;
                bool localPlayerIsHost = CurrentFriendlyBattleConfig.IsHost;

                if (localPlayerWon || (draw && localPlayerIsHost))
                {
                    if (!CurrentFriendlyBattleConfig.Cancelled)
                    { 
						BackendManager.Instance.ClanSendFriendlyBattleFinished(CurrentFriendlyBattleConfig.BattleId, CurrentMatchConfig, LastMatchResult, successCallback: (wasSuccess) => { }, errorCallback: () => { });
					}
                }
            }

            // Cleared whether or not a result existed or was reported, and listeners are told the
            // battle config is now null.
            CurrentFriendlyBattleConfig = null;
            OnFriendlyBattleConfigChanged(CurrentFriendlyBattleConfig);
        }

		MatchedNPC = null;
		// Clearing the config ends MatchInProgress and lets StartCampaignMission accept a new
		// mission.
		CurrentMatchConfig = null;
        ResetPhotonMatchmakingType();
		GlobalAppData.instance.DEBUG_ListMatchReward.Clear();
	}

	public void ResetPhotonMatchmakingType()
	{
		MatchmakingType = MatchmakingType.ByTrophyRanking;
	}

    public void LoadArenaMP()
    {
		LoadArena(isSinglePlayer: false);
    }

    public void LoadArenaSP()
    {
		LoadArena(isSinglePlayer: true);
    }

	public void LoadArena(bool isSinglePlayer)
	{
		Resources.UnloadUnusedAssets();

		if (!isSinglePlayer)
		{
			// The count restarts at zero so that loaded-level RPCs from this match are counted
			// fresh.
			PlayerInMatchCount = 0;

            // Only the master client may start the multiplayer level load; other clients return
            // here without loading.
            if (!PhotonNetwork.isMasterClient)
            {
                Debug.LogError("Trying to load a level but we are not a master client.");
                return;
				}
		}

		// Uses Photon's level loading for both modes; the scene comes from the current match
		// config.
		PhotonNetwork.LoadLevel(CurrentMatchConfig.MatchScene);
	}

	public void LeaveMatch()
	{
        NetLauncher.Instance.Disconnect();
        PlayerInMatchCount = 0;
    }

	public void PostMatchResult(MatchResultType eResult, int destroyedTower, System.Action<int, int> callback)
	{
        GlobalAppData appData = GlobalAppData.instance;
		BackendManager server = appData.GetBackendManager();

        // Only matches retyped to MultiplayerVsNPC by MatchWithNPC send an NPC id; for every other
        // type MatchedNPC may be null and is never read.
        string matchedNPCId = (CurrentMatchConfig.MatchType == MatchType.MultiplayerVsNPC)
            ? MatchedNPC.NPCId
            : string.Empty;
        int enemyTrophies = CurrentMatchConfig.EnemyInfo.Trophies;

        // While the battle box is locked, the tower count sent to the backend is forced to zero.
        if (appData.luckyBoxStatus.IsBattleBoxLocked())
        {
            destroyedTower = 0;
        }

        // Step 1: post match result
        server.PostMatchResult(eResult, enemyTrophies, destroyedTower, CurrentMatchConfig.MatchType, matchedNPCId, (Stratosphere.PostMatchResultResult matchResult) =>
        {
            if (matchResult != null)
            {
                LogUtil.Info("[SSLog] PostMatchResult is done.  enemyTrophies: " + enemyTrophies + " earned: " + matchResult.earnedTrophies);

                // Win, lose and draw also post the new trophy total to the leaderboard and invoke
                // the callback only after that completes; other results invoke it at once. If the
                // backend returns null, the callback never runs.
                switch (eResult)
                {
                    case MatchResultType.Lose:
                    case MatchResultType.Win:
                    case MatchResultType.Draw:
                        int user = matchResult.totalTrophies;

                        // Step 2: post scoretrophies to cloudcode
                        server.PostLeaderboardScore(user, () =>
                        {
                            LogUtil.Info("PostLeaderboardScore is done.");
                            callback(matchResult.totalTrophies, matchResult.earnedTrophies);
                        });
                        break;
                    default:
                        callback(matchResult.totalTrophies, matchResult.earnedTrophies);
                        break;
                }
            }
        });
    }

    public void FireTutorialMatchStart(string missionId)
    {
        OnTutorialMatchStarts(missionId);
    }

    public void FireTutorialMatchEnd(string missionId)
    {
        // Needs LastMatchResult to be set before this is called.
        OnTutorialMatchEnds(missionId, LastMatchResult.PlayerWon);
    }

    public void HandleLevelLoaded()
    {
		// In single-player the local player is Player1, except in a replay, which takes the slot
		// the recording was played from; in multiplayer the master client is Player1 and the other
		// client Player2.
		if (IsSinglePlayer)
		{
			localPlayerFaction = PlayerSlot.Player1;

            if (CurrentMatchConfig.IsReplay)
            {
                localPlayerFaction = CurrentMatchConfig.ReplayData.SlotPlayedAt;
            }
		}
		else if (PhotonNetwork.isMasterClient)
		{
			localPlayerFaction = PlayerSlot.Player1;
		}
		else
		{
			localPlayerFaction = PlayerSlot.Player2;
		}

		if (IsSinglePlayer)
		{
			RPCPlayerLoadedLevel();
		}
		else
		{
			// Each client sends the RPC to every client, so with two players each client's count
			// goes 0, 1, 2 once both have loaded.
			photonView.RPC("RPCPlayerLoadedLevel", PhotonTargets.All);
		}
    }

    [PunRPC]
    private void RPCPlayerLoadedLevel()
    {
        PlayerInMatchCount++;

        OnPlayerInMatchCountChanged(PlayerInMatchCount);
    }

    public void HideIntroScene()
    {
        SceneManager.UnloadSceneAsync(c_sceneMainMenu);
    }

    public void HideCampaignScene()
    {
        SceneManager.UnloadSceneAsync(GameManager.c_campaign);
    }

	public void LoadMatchScene()
    {
		SceneManager.LoadScene(c_sceneGamePlay, LoadSceneMode.Additive);
    }

    public void GoToLoadMatchScene()
    {
        Resources.UnloadUnusedAssets();
        // Loaded additively, so the current scene stays loaded beneath it until HideLoadScene
        // removes it.
        SceneManager.LoadScene("LoadToMatchScene", LoadSceneMode.Additive);
    }

    public void HideLoadScene()
    {
        // Scans the loaded scenes so the unload is only requested when the loading scene is
        // actually present.
        for (int i = 0; i < SceneManager.sceneCount; ++i)
        {
            if (SceneManager.GetSceneAt(i).name == GameManager.c_sceneLoading)
            {
                SceneManager.UnloadSceneAsync(GameManager.c_sceneLoading);
            }
        }
    }

	public void GoToMainMenu()
	{
        SceneManager.LoadScene(GameManager.c_sceneMainMenu);
    }

    public void GoToTutorialMenu()
    {
        SceneManager.LoadScene(GameManager.c_tutorialMenu);
    }

    public void GoToCampaignMenu()
    {
        SceneManager.LoadScene(GameManager.c_campaign);
    }

    public void GoToChallengeMenu()
    {
        // Marks the challenge screen to be opened from the main menu, unless the challenge has
        // ended.
        if (!ChallengeManager.ChallengeEnded)
        {
            GlobalAppData.instance.bOpenChallenges = true;
        }
        SceneManager.LoadScene(GameManager.c_sceneMainMenu);
    }

    public void GoToReturnFromMatchScene()
    {
        SceneManager.LoadScene(GameManager.c_ReturnFromMatch);
	}

    public void HandleReturnedFromMatch()
    {
        AchievementDataCollectorHandler.Instance.UpdateBackendWithCollectedData();
    }

    public void FireOnMatchLoaded()
    {
        OnMatchSceneLoaded();
        SoundManager.instance.StopMusic();
    }

    public void FireOnMenuLoaded()
    {
        OnMenuLoaded();
        SoundManager.instance.PlayMusic(SoundManager.MusicId.Menu);
    }

    public void OnMatchLoaded()
    {
        // Only the guest of a friendly battle stops the accept timer; needs
        // CurrentFriendlyBattleConfig to be set whenever IsFriendlyBattle is true.
        if (CurrentMatchConfig.IsFriendlyBattle && !CurrentFriendlyBattleConfig.IsHost)
        {
            NetLauncher.Instance.StopFriendlyBattleAcceptTimer();
        }
    }

    public void ListMatchReward()
    {
        // Only wins outside tournament settings add the match type to the reward list;
        // AfterMatchCleanup clears that list.
        if (LastMatchResult.PlayerWon && !CurrentMatchConfig.UseTournamentSettings)
        {
            GlobalAppData.instance.DEBUG_ListMatchReward.Add(CurrentMatchConfig.MatchType);
        }
    }

    public void AdjustPlayerTrophiesIfNecessary()
    {
        // Campaign matches and tournament-settings matches (friendly battles and challenges) don't
        // change trophies.
        bool isCampaignMode = CurrentMatchConfig.MatchMode == MatchMode.Campaign;
        bool applyTrophies = !isCampaignMode && !CurrentMatchConfig.UseTournamentSettings;

		if (applyTrophies)
		{
            // The local player's battle points are passed as the destroyed-tower count; when the
            // backend answers, the earned trophies go to listeners and the match result, and the
            // total goes to the profile.
            PostMatchResult(LastMatchResult.Result, LastMatchResult.LocalPlayerBattlePoints, (totalTrophies, earnedTrophies) =>
            {
                OnPlayerTrophiesAdjusted(earnedTrophies);

                LastMatchResult.AdjustedPlayerTrophies = earnedTrophies;
                LastMatchResult.CalculatedPlayerTrophyChange = true;
                GlobalAppData.instance.playerProfile.trophies = totalTrophies;
            });
		}
    }

    public void AdjustChallengeStatus(string challengeInstanceID)
    {
        BackendManager server = BackendManager.Instance;
        server.PostChallengeMatchResult(LastMatchResult.Result, challengeInstanceID, (Stratosphere.PostChallengeMatchResultResult result) =>
        {
            // A null result leaves ChallengeEnded as it was; when a challenge ends, the main menu
            // no longer opens the challenge screen.
            if (result != null)
            {
                ChallengeManager.ChallengeEnded = result.ended;

                if (ChallengeManager.ChallengeEnded)
                {
                    GlobalAppData.instance.bOpenChallenges = false;
                }
            }
        });
    }

    public static string GetSceneNameForGameMode(GameMode mode)
    {
        // The scene for a mode comes from the global variable dictionary's default map.
        return GlobalAppData.instance.globalVariableDictionary.GetDefaultMapForGameMode(mode);
	}

    public static string GetLocalisedNameForGameMode(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.Siege:
                return StringUtility.GetLocalizedString("siege");
            case GameMode.Domination:
                return StringUtility.GetLocalizedString("domination");
            case GameMode.Conquest:
                return StringUtility.GetLocalizedString("conquest");
            case GameMode.OpenCombat:
                return StringUtility.GetLocalizedString("openCombat");
            // Random, and any mode not listed, gets a fixed error text that is not localised.
            case GameMode.Random:
            default:
                return "Error: Unhandled Arena-Name";
		}
    }
}
