/*
 * Exchanges per-player match setup between the two clients over Photon RPCs and holds the match
 * start until both that exchange and level loading have finished. Start queues every
 * SyncableElements value with a zero counter, fires all send methods and starts a timeout
 * stopwatch. Each received RPC bumps its element's counter through RegisterFinishedSyncAction,
 * which drops the element once its expected count is reached. TestIfEverythingSynced then calls
 * GameManager.HandleLevelLoaded a single time, once the list is empty and the level has loaded.
 * Outside multiplayer the values are written locally, and the level-load handler starts the match
 * directly.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Photon;
using System;

using Warzone.Systems;

public class MatchPhotonHandler : PunBehaviour
{
    /// <summary>
    /// Guards HandleLevelLoaded so it fires only once, even if more sync RPCs arrive after
    /// completion.
    /// </summary>
    bool AlreadyHandledSync = false;
    /// <summary>
    /// Set only in multiplayer; a completed sync cannot start the match until this is true.
    /// </summary>
    bool LevelLoaded = false;

    /// <summary>
    /// Each value is one piece of setup data, tracked until its expected number of RPCs has
    /// arrived.
    /// </summary>
    public enum SyncableElements
    {
        ArenaLevels,
        PlayerLevels,
        PlayerNames,
        PlayerHeroIds,
        GameMode,
        MatchScene,
        Trophies,
        Clan,
        EnemyPlayerDeck,
        EnemySpecialUnit,
        EnemyCardLevels,
        WinStreaks,
        SyncRandomSeed
    }
    /// <summary>
    /// Elements still waiting; an empty list means the match can start.
    /// </summary>
    List<SyncableElements> ThingsToSync;
    /// <summary>
    /// Per-element count of received RPCs, compared against the threshold passed to
    /// RegisterFinishedSyncAction.
    /// </summary>
    Dictionary<SyncableElements, int> SyncProgress;

    Warzone.Systems.Stopwatch SynchTimer;

    void Start()
    {
        ThingsToSync = new List<SyncableElements>();
        SyncProgress = new Dictionary<SyncableElements, int>();

        // Every enum value starts pending, so a value added to SyncableElements needs some RPC to
        // register it, or the sync never completes.
        foreach (SyncableElements elem in Enum.GetValues(typeof(SyncableElements)))
        {
            ThingsToSync.Add(elem);
            SyncProgress.Add(elem, 0);
        }

        Level.Instance.OnInitFinished += HandleLevelLoadFinsished;

        SyncPlayerLevelHeroDeck();
        SyncPlayerName();           //2
        SyncArenaInfo();
        SyncTrophies();
        SyncClanName();             //2
        SyncWinStreaks();           //2
        CreateAndSyncUniqueMatchId();
        SyncRandomizerSeed();

        // The stopwatch limits how long the whole exchange may take; it is stopped once the match
        // state becomes Running.
        SynchTimer = new Warzone.Systems.Stopwatch();
        SynchTimer.Start(GlobalAppData.instance.globalVariableDictionary.GetMaxMatchSyncTime());

        Level.Instance.OnGameStateChanged += HandleLevelGameStateChanged;
    }

    void HandleLevelGameStateChanged(MatchState obj)
    {
        if(obj == MatchState.Running)
        {
            SynchTimer.Stop();
        }
    }

    private void Update()
    {
        // The stopwatch is advanced each frame before it is read, so TimeIsUp and RunningTimeLeft
        // reflect the current frame.
        SynchTimer.UpdateTime();
        
        // On timeout the stopwatch is stopped first, so the failure message is shouted once;
        // otherwise the remaining time is broadcast every frame.
        if(SynchTimer.IsRunning && SynchTimer.TimeIsUp)
        {
            SynchTimer.Stop();
            MessengerHub.Instance.ShoutMessage(MessageType.UnableToSyncMatch, null);
        }
        else
        {
            MessengerHub.Instance.ShoutMessage(MessageType.UpdateSyncMatchTime, SynchTimer.RunningTimeLeft);
        }
    }

	void HandleLevelLoadFinsished ()
    {
        // In multiplayer the level may finish before or after the last RPC, so both paths test for
        // completion and whichever comes second starts the match.
        if (GameManager.IsMultiplayer)
        {
            LevelLoaded = true;
            TestIfEverythingSynced();
        }
        else
        {
            if(GameManager.Instance != null)
                GameManager.Instance.HandleLevelLoaded();
        }
    }

    #region SyncPlayerLevel & Hero & Decks to Enemy
    void SyncPlayerLevelHeroDeck()
    {
        // All hero, deck and card data come from the currently selected hand.
        int handIndex = GlobalAppData.instance.playerProfile.currentHand;

        if (GameManager.IsMultiplayer)
        {
            // PhotonTargets.All delivers to the sender too, so each client also receives its own
            // values, which is why the shared elements expect two RPCs.
            photonView.RPC("RPCSyncPlayerLevel", PhotonTargets.All, GameManager.Instance.LocalPlayerFaction, GlobalAppData.instance.GetPlayerLevelInfo().playerLevel);
            photonView.RPC("RPCSyncPlayerHeroId", PhotonTargets.All, GameManager.Instance.LocalPlayerFaction, GlobalAppData.instance.playerProfile.hands[handIndex].generalID);

            List<string> completeDeck = new List<string>();

            GlobalAppData.instance.playerProfile.hands[handIndex].unitIDs.ForEach(x => completeDeck.Add(x));

            string specUnit = GlobalAppData.instance.playerProfile.hands[handIndex].specialUnitID;
            // The special unit is appended last, so the deck array is the hand's units followed by
            // that id.
            completeDeck.Add(specUnit);

            photonView.RPC("RPCSyncPlayerDeck", PhotonTargets.All, GameManager.Instance.LocalPlayerFaction, completeDeck.ToArray());

            photonView.RPC("RPCSyncSpecialUnit", PhotonTargets.All, GameManager.Instance.LocalPlayerFaction, specUnit);

            List<int> cardLevels = new List<int>();
            // Levels and skins are built in the same order as completeDeck, so index i in each
            // array belongs to deck[i].
            completeDeck.ForEach(x => cardLevels.Add(GlobalAppData.instance.playerProfile.cardCollection[x].level));

            List<int> skinIds = new List<int>();
            completeDeck.ForEach(x => skinIds.Add(GlobalAppData.instance.playerProfile.cardCollection[x].skinIndex));

            photonView.RPC("RPCSyncCardLevels", PhotonTargets.All, GameManager.Instance.LocalPlayerFaction, cardLevels.ToArray(), skinIds.ToArray());
        }
        else
        {
            // Single-player only sets the local player's level and hero here.
            Level.Instance.SetPlayerLevel(GameManager.Instance.LocalPlayerFaction, GlobalAppData.instance.GetPlayerLevelInfo().playerLevel);
            Level.Instance.SetPlayerHeroId(GameManager.Instance.LocalPlayerFaction, GlobalAppData.instance.playerProfile.hands[handIndex].generalID);
        }
    }

    [PunRPC]
    public void RPCSyncPlayerLevel(PlayerSlot playerFaction, int level)
    {
        Level.Instance.SetPlayerLevel(playerFaction, level);
        GameManager.Instance.CurrentMatchConfig.EnemyInfo.Level = level;
        RegisterFinishedSyncAction(SyncableElements.PlayerLevels, 2);      //Is always sent from two players
    }

    [PunRPC]
    public void RPCSyncPlayerHeroId(PlayerSlot playerFaction, string heroId)
    {
        Level.Instance.SetPlayerHeroId(playerFaction, heroId);
        GameManager.Instance.CurrentMatchConfig.EnemyInfo.CommanderId = heroId;
        RegisterFinishedSyncAction(SyncableElements.PlayerHeroIds, 2);      //Is always sent from two players
    }

    [PunRPC]
    public void RPCSyncPlayerDeck(PlayerSlot playerFaction, string[] deck)
    {
        // A client's own broadcast is ignored here, so only the opponent's deck is stored and the
        // element needs a single RPC.
        if (playerFaction != GameManager.Instance.LocalPlayerFaction)
        {
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck = new List<string>(deck);

            RegisterFinishedSyncAction(SyncableElements.EnemyPlayerDeck, 1);
        }
    }

    [PunRPC]
    public void RPCSyncSpecialUnit(PlayerSlot playerFaction, string specialUnitId)
    {
        if (playerFaction != GameManager.Instance.LocalPlayerFaction)
        {
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.SpecialUnitId = specialUnitId;
            RegisterFinishedSyncAction(SyncableElements.EnemySpecialUnit, 1);
        }
    }

    [PunRPC]
    public void RPCSyncCardLevels(PlayerSlot playerFaction, int[] cardLevels, int[] skinIds)
    {
        if (playerFaction != GameManager.Instance.LocalPlayerFaction)
        {
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardLevels = new List<int>(cardLevels);
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardSkins = new List<int>(skinIds);

            RegisterFinishedSyncAction(SyncableElements.EnemyCardLevels, 1);
        }
    }
    #endregion

    #region SyncUserName
    void SyncPlayerName()
    {
        if (GameManager.IsMultiplayer)
        {
            photonView.RPC("RPCSyncPlayerName", PhotonTargets.All, GameManager.Instance.LocalPlayerFaction, GlobalAppData.instance.playerProfile.username);
        }
        else
        {
            GameManager.Instance.LocalPlayerUserName = GlobalAppData.instance.playerProfile.username;
        }
    }

    [PunRPC]
    public void RPCSyncPlayerName(PlayerSlot playerFaction, string name)
    {
        // Names are routed by slot: the local slot fills the local user name and the other slot
        // the enemy name, and both arrivals count toward the two expected.
        if (playerFaction == GameManager.Instance.LocalPlayerFaction)
        {
            GameManager.Instance.LocalPlayerUserName = name;
        }
        else
        {
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name = name;
        }

        RegisterFinishedSyncAction(SyncableElements.PlayerNames, 2);
    }
    #endregion

    #region Arena Level & other things from the host
    void SyncArenaInfo()
    {
        if (GameManager.IsMultiplayer)
        {
            // Every client sends its arena level, but game mode and scene come only from the
            // master client.
            photonView.RPC("RPCSyncArenaLevel", PhotonTargets.All, GlobalAppData.instance.getArenaLevel());

            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("RPCSyncGameMode", PhotonTargets.All, GameManager.Instance.CurrentMatchConfig.GameMode);
                // The master registers GameMode with a threshold of 0, so its counter reaches 1
                // and clears the element at once; its own RPCSyncGameMode then returns without
                // registering.
                RegisterFinishedSyncAction(SyncableElements.GameMode, 0);

                photonView.RPC("RPCSyncMatchScene", PhotonTargets.All, GameManager.Instance.CurrentMatchConfig.MatchScene);
            }

        }
        else
        {
            if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Campaign)
            {
                Level.Instance.SetSyncedArenaLevel(GameManager.Instance.CurrentMatchConfig.Campaignlevel);
            }
            else
            {
                Level.Instance.SetSyncedArenaLevel(GlobalAppData.instance.getArenaLevel());
            }
        }
    }

    [PunRPC]
    void RPCSyncMatchScene(string sceneName)
    {
        // Only non-master clients adopt the scene, but every client, the master included, counts
        // the RPC against a threshold of 1.
        if(PhotonNetwork.isMasterClient == false)
        {
            GameManager.Instance.CurrentMatchConfig.MatchScene = sceneName;
            Debug.Log("Setting MatchScene to " + sceneName);
        }

        RegisterFinishedSyncAction(SyncableElements.MatchScene, 1);
    }

    [PunRPC]
    void RPCSyncArenaLevel(int level)
    {
        // Both clients keep the higher of the two arena levels: levels 3 and 5 give 5 on each
        // side, whatever the arrival order.
        if (Level.Instance.SyncedArenaLevel < level)
        {
            Level.Instance.SetSyncedArenaLevel(level);
        }

        RegisterFinishedSyncAction(SyncableElements.ArenaLevels, 2);
    }

    [PunRPC]
    void RPCSyncGameMode(GameMode syncedGameMode)
    {
        if (PhotonNetwork.isMasterClient == false)
        {
            GameManager.Instance.CurrentMatchConfig.GameMode = syncedGameMode;
            RegisterFinishedSyncAction(SyncableElements.GameMode, 1);
        }
    }
    #endregion

    #region SyncTrophies
    void SyncTrophies()
    {
        if (GameManager.IsMultiplayer)
        {
            // The sender's master flag identifies it: when it differs from the receiver's own
            // flag, the trophies belong to the opponent.
            photonView.RPC("RPCSyncTrophies", PhotonTargets.All, PhotonNetwork.isMasterClient, GlobalAppData.instance.playerProfile.trophies);
        }
        else
        {
            // Without a matched NPC, the enemy trophy count is 0.
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.Trophies = (GameManager.Instance.MatchedNPC != null) ? (GameManager.Instance.MatchedNPC.Trophies) : 0;
        }
    }

    [PunRPC]
    void RPCSyncTrophies(bool isHost, int trophies)
    {
        if (PhotonNetwork.isMasterClient != isHost)
        {
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.Trophies = trophies;
        }

        RegisterFinishedSyncAction(SyncableElements.Trophies, 2);
    }
    #endregion

    #region SyncClanName
    void SyncClanName()
    {
        if (GameManager.IsMultiplayer)
        {
            string clanName = string.Empty;
            int clanEmblemId = 0;

            // A missing clan or an empty clan name is sent as an empty name with emblem id 0.
            if(ClanData.Current != null && string.IsNullOrEmpty(ClanData.Current.clanName) == false)
            {
                clanName = ClanData.Current.clanName;
                clanEmblemId = ClanData.Current.emblemID;
            }

            Debug.Log("Sending ClanInfo: " + clanName + " " + clanEmblemId);

            photonView.RPC("RPCSyncClan", PhotonTargets.All, GameManager.Instance.LocalPlayerFaction, clanName, clanEmblemId);
        }
        else
        {
            // Non-replay single-player matches get an empty name and emblem -1; replays copy the
            // second player-info entry, and int.Parse throws if its emblem id is not an integer
            // string.
            ClanInfo info = new ClanInfo { ClanName = string.Empty, ClanEmblemId = -1 };

            if (GameManager.Instance.CurrentMatchConfig.IsReplay)
            {
                info.ClanName = GameManager.Instance.CurrentMatchConfig.ReplayData.PlayerInfos[1].ClanName;
                info.ClanEmblemId = int.Parse(GameManager.Instance.CurrentMatchConfig.ReplayData.PlayerInfos[1].ClanEmblemId);
            }

            GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo = info;
        }
    }

    [PunRPC]
    public void RPCSyncClan(PlayerSlot playerFaction, string clanName, int clanEmblemId)
    {
        if (playerFaction != GameManager.Instance.LocalPlayerFaction)
        {
            ClanInfo info = new ClanInfo { ClanName = clanName, ClanEmblemId = clanEmblemId };

            GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo = info;
        }
        RegisterFinishedSyncAction(SyncableElements.Clan, 2);
    }
    #endregion

    #region Win Streaks
    private void SyncWinStreaks()
    {
        //Sync my own win streak
        if (GameManager.IsMultiplayer)
        {
            var localPlayerFaction = GameManager.Instance.LocalPlayerFaction;
            // Sends the win streak stored on the match config before the match.
            var filteredWinStreakForSync = GameManager.Instance.CurrentMatchConfig.PlayerWinStreakBeforeMatch;

            photonView.RPC("RPCSyncWinStreaks", PhotonTargets.All, localPlayerFaction, filteredWinStreakForSync);
        }
        else
        {
            // An NPC opponent supplies its streak; otherwise the streak is 0.
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.WinStreakLength = (GameManager.Instance.MatchedNPC != null) ? (GameManager.Instance.MatchedNPC.WinStreakLength) : 0;
        }
    }

    [PunRPC]
    void RPCSyncWinStreaks(PlayerSlot slot, int winStreakLength)
    {
        if (slot != GameManager.Instance.LocalPlayerFaction)
        {
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.WinStreakLength = winStreakLength;
        }

        RegisterFinishedSyncAction(SyncableElements.WinStreaks, 2);
    }
    #endregion

    #region Unique match id
    private void CreateAndSyncUniqueMatchId()
    {
        if (GameManager.IsMultiplayer)
        {
            // Only the master creates the id, and the other client adopts it in
            // RPCSyncUniqueMatchId, so both hold the same id. The match id is not a
            // SyncableElements value and never blocks the start.
            if (PhotonNetwork.isMasterClient)
            {
                var matchId = CraeteUniqueMatchId();

                AnalyticsDataManager.Instance.UniqueMatchId = matchId;
                photonView.RPC("RPCSyncUniqueMatchId", PhotonTargets.All, matchId);
            }
        }
        else
        {
            var matchId = CraeteUniqueMatchId();
            AnalyticsDataManager.Instance.UniqueMatchId = matchId;
        }
    }

    static string CraeteUniqueMatchId()
    {
        // Seconds since the Unix epoch, truncated to int, are prefixed to the local user id:
        // timestamp 1234 and user id u1 give "1234u1".
        var timestamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        var timestampString = timestamp.ToString();
        var playerId = GlobalAppData.instance.playerProfile.userID;

        var matchId = timestampString + playerId;

        return matchId; 
    }

    [PunRPC]
    void RPCSyncUniqueMatchId(string matchId)
    {
        // The master already set the id before sending, so only the other client stores it.
        if (PhotonNetwork.isMasterClient == false)
        {
            AnalyticsDataManager.Instance.UniqueMatchId = matchId;
        }
    }
    #endregion

    private void SyncRandomizerSeed()
    {
        // Every client reads its own seed, but only the master's is sent, so both clients end up
        // with the master's seed.
        var myRandomizerSeed = SeededRandomizer.Instance.GetRandomizerSeed();

        if(GameManager.IsMultiplayer)
        {
            if(PhotonNetwork.isMasterClient)
            {
                photonView.RPC("RPCSyncRandomizerSeed", PhotonTargets.All, myRandomizerSeed);
            }
        }
        else
        {
            // Outside multiplayer the RPC body is called directly, so seeding and registration
            // follow the same path.
            RPCSyncRandomizerSeed(myRandomizerSeed);
        }
    }

    [PunRPC]
    void RPCSyncRandomizerSeed(int seed)
    {
        // Replays return before seeding or registering.
        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay)
            return;

        SeededRandomizer.Instance.SetSeed(seed);

        RegisterFinishedSyncAction(SyncableElements.SyncRandomSeed, 1);
    }

    void RegisterFinishedSyncAction(SyncableElements element, int maxSyncableActions)
    {
        // Counts keep rising past the threshold; List.Remove on an element already removed just
        // returns false.
        SyncProgress[element]++;

        Debug.Log("Registered sync action: " + element.ToString());

        // With threshold 2 the first RPC leaves the element pending and the second removes it;
        // with threshold 1 the first RPC removes it.
        if(SyncProgress[element] >= maxSyncableActions)
        {
            ThingsToSync.Remove(element);
        }

        TestIfEverythingSynced();
    }

    void TestIfEverythingSynced()
    {
        var syncCompleted = ThingsToSync.Count == 0;

        // Builds a log string such as "{ Clan Trophies }" listing the elements still pending.
        var syncActionsLeft = "{ ";
        ThingsToSync.ForEach(x => { syncActionsLeft += x + " "; });
        syncActionsLeft += "}";

        Debug.Log("Sync actions left to perform: " + syncActionsLeft);

        if (syncCompleted)
        {
            Debug.Log("Everything synced");
            // AlreadyHandledSync makes any call after completion do nothing.
            if (LevelLoaded && AlreadyHandledSync == false)
            {
                AlreadyHandledSync = true;
                GameManager.Instance.HandleLevelLoaded();
            }
        }
    }

    public void OnDestroy()
    {
        // Detaches from Level, so a destroyed handler is not called when init finishes.
        Level.Instance.OnInitFinished -= HandleLevelLoadFinsished;
    }
}
