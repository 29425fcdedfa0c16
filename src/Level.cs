/*
 * Runs one match scene as a singleton. It waits until the expected number of players has joined
 * and a random seed is set, then builds neutral and per-player base entities, preloads unit
 * prefabs, plays the intro, and starts the match on the next synced update. Synced updates drive
 * both players and two stopwatches, and time events trigger the energy boost, overtime and the end
 * of the match, which scores the result and resets the UI. A local card drag creates held entities
 * that follow the cursor; dropping them pays energy, leaves them as ghosts and queues a synced
 * spawn, and a later AddEntitiesForPlayerAtPos call with hasGhost set removes those ghosts. Every
 * created entity is built from a cached prefab, a skin chosen per slot and a config at a computed
 * level, and entities in play are tracked until their model reports removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TrueSync;
using UnityEngine;
using Warzone.Systems;
using Warzone.Systems.Battle;

/// <summary>
/// The Game class represents the contents of one match game
/// </summary>
public class Level : TrueSyncBehaviour
{
    private const string LOG_TAG = "Level";
    /// <summary>
    /// Slack, in energy points, for a drop the player can't yet afford: if energy is short of the
    /// cost by no more than this, DropEntitiesHeldByPlayer waits for energy instead of failing.
    /// </summary>
    private const float WAIT_FOR_ENERGY_RANGE = 0.5f;

    /// <summary>
    /// Each event starts with an empty handler, so raising it with no subscribers calls the no-op
    /// instead of throwing on null; the same holds for every event declared below.
    /// </summary>
    public event Action OnUnitDroppedSuccessful = () => { };
    public event Action OnUnitDroppedFailed = () => { };
    public event Action<List<string>, int> OnCardsPlayedSuccessfull = (cardIds, cardLevel) => { };
    public event Action<bool> OnCardsPlayedUnsuccessfull = (notEnoughEnergy) => { };
    public event Action OnNotEnoughEnegry = () => { };
    public event Action<float> OnGameTimeChanged = (newTime) => { };
    public event Action<float> OnTotalTimePlayedChanged = (newTime) => { };
    public event Action<MatchState> OnGameStateChanged = (newState) => { };

    public event Action OnMatchBegan = () => { };
    public event Action<int, int> OnMatchEnded = ((player1Points, player2Points) => { });

    public event Action OnPlayersCreated = () => { };
    public event Action<int, int> OnEntitiesInHandAmountChanged = (newAmount, totalCosts) => { };
    public event Action<int, int> OnCardsSelectedAmountChanged = (newAmount, costs) => { };
    public event Action OnInitFinished = () => { };

    public event Action OnOvertimeBegan = () => { };

    public event Action<PlayerSlot, string, int> OnSyncedPlayerSpawnedUnit = (playerSlot, cardId, level) => { };

    public event Action<MatchSessionRecorder.CardPlayActionConfig> OnPlayerUsedCard =
        (playCardConfig) => { };

    public event Action<Entity, Entity> OnEntityCreated = ((createdEntity, entityMaster) => { });

    public event Action<Entity> OnEntityRemovedFromPlay = (removedEntity) => { };
    public event Action<Entity> OnEntityRevived = (revivedEntity) => { };

    public event Action<float> OnPlayTimeChanged = (passedTime) => { };
    public event Action OnShieldPlayed = () => { };
    public event Action<PlayerSlot, int> OnPlayerMessage = (slot, msgId) => { };

    public event Action OnLocalPlayerInputHandlerRegistered = () => { };

    public event Action OnEnergyIncrease = () => { };

    /// <summary>
    /// Seconds of game time left below which both players get their one-time energy generation
    /// boost; CheckAndApplyForAddedEnergy compares it with the value passed through
    /// OnGameTimeChanged.
    /// </summary>
    public float EnergyGainTime = 60;
    public event Action<Entity> OnEntityHideStateChanged = (entityChangingState) => { };

    /// <summary>
    /// Set in Awake; Instance returns the last Level that woke, and nothing here clears it on
    /// destroy.
    /// </summary>
    private static Level _instance;
    public MatchDefinition MatchDefinition;

    public LevelUnitColorInfo UnitColorInfo;


    public BattlePointCalculatorType BattlePointCalculatorType;
    /// <summary>
    /// Created in HandleAllPlayersJoined; EndMatch calls it unless the match ended through a player
    /// leaving, so it must exist before a normal end.
    /// </summary>
    private BattlePointHandler BattlePointHandler;

    public static Level Instance
    {
        get { return _instance; }
    }

    public List<Player> Players;
    /// <summary>
    /// Filled through SetPlayerLevel and SetPlayerHeroId before players are created; outside
    /// replays CreatePlayerForPos reads them, defaulting to level 1 and an empty hero id for a
    /// missing slot.
    /// </summary>
    public Dictionary<PlayerSlot, int> SyncedPlayerLevels;
    public Dictionary<PlayerSlot, string> SyncedPlayerHeroIds;

    public List<BaseBuildingPosition> NeutralPlayerBuildings;
    /// <summary>
    /// Neutral building entities keyed by their position definition Id, so the second pass of
    /// CreateNeutralElements can resolve dependency ids to entities.
    /// </summary>
    private Dictionary<string, Entity> NeutralEntities;
    public List<DropZoneDefinition> NeutralDropZones;

    public List<PlayerConfig> PlayerConfigs;

    public Player Player1
    {
        // Indexes 0 and 1 assume both players exist; before HandleAllPlayersJoined fills Players,
        // these throw.
        get { return Players[0]; }
    }

    public Player Player2
    {
        get { return Players[1]; }
    }

    public Player LocalPlayer
    {
        // Returns null when the local faction has no entry in Players, because GetPlayerForSlot
        // swallows the failed lookup.
        get { return GetPlayerForSlot(GameManager.Instance.LocalPlayerFaction); }
    }

    public Player OtherPlayer
    {
        get { return GetPlayerForSlot(Player.GetEnemySlotForSlot(GameManager.Instance.LocalPlayerFaction)); }
    }

    public string ArenaName
    {
        get { return GameManager.Instance.ArenaName; }
    }

    public Camera CamPlayer1;
    public Camera CamPlayer2;
    public Camera MainCamera;

    public SpawnFormationsLevelDefinition Formations;
    public DropZone TotalLevelDimensions;

    public int NumberOfPlayers
    {
        // Counts configured player slots, not joined players; HandleAllPlayersJoined creates one
        // Player per config.
        get { return PlayerConfigs.Count; }
    }

    public float GameTimeLeft
    {
        // Remaining seconds of the current phase. When overtime starts, GameTime is replaced by
        // overTime and the watch restarts, so this then counts down the overtime; with GameTime
        // set to infinity it stays infinite.
        get { return GameTime - GameWatch.TimePassedSinceStart; }
    }


    public float TotalGameTimePassed
    {
        get { return TotalTimeWatch.TimePassedSinceStart; }
    }

    /// <summary>
    /// Reset to zero by every OnSyncedUpdate and grown by Update each frame; exceeding
    /// ReconnectThreshold moves a running match into the Reconnect state.
    /// </summary>
    public float TimeSinceLastSync;
    public float ReconnectThreshold;

    /// <summary>
    /// State to return to once synced updates resume; only Running or Overtime is ever stored here.
    /// </summary>
    private MatchState GameStateBeforeReconnect;

    public MatchState CurrentGameState
    {
        get { return _currentGameState; }
        // Every assignment raises OnGameStateChanged, even when the value is unchanged.
        set
        {
            _currentGameState = value;
            OnGameStateChanged(_currentGameState);
        }
    }

    // List of entities on the battle field, created or deployed by players
    public List<Entity> EntitiesInPlay;

    // Player 1 CP Mechanic
    public List<Entity> EntitiesHeldByLocalPlayer;

    // this is meant only for the player and independent from players in the gamewatch
    public List<Entity> GhostsForLocalPlayer;
    /// <summary>
    /// Card ids currently selected; SelectCardForLocalPlayer keeps at most one.
    /// </summary>
    public List<string> CardsSelectedByLocalPlayer;
    /// <summary>
    /// Cards being dragged, in order; the first entry decides the played level and the level of a
    /// mirrored card.
    /// </summary>
    private List<DraggedCardInfo> CardsDraggedByLocalPlayer;


    private bool UseTournamentSettings
    {
        get { return GameManager.Instance.CurrentMatchConfig.UseTournamentSettings; }
    }

    private List<int> TournamentUnitLevelsPerRarity
    {
        get { return GlobalAppData.instance.globalVariableDictionary.GetUnitTournamentLevelsPerRarity(); }
    }

    private int TournamentPlayerLevel
    {
        get { return GlobalAppData.instance.globalVariableDictionary.GetTournamentPlayerLevel(); }
    }

    private int TournamentArenaLevel
    {
        get { return GlobalAppData.instance.globalVariableDictionary.GetTournamentArenaLevel(); }
    }

    public int SyncedArenaLevel;
    private int TotalCostsForCardsInHand;

    // Gameplay settings:
    public float GameTime;
    public float _gameTimeLeft; // debug only
    /// <summary>
    /// Length in seconds of the overtime phase; it also pads the duration of the total-time watch
    /// started in StartMatch.
    /// </summary>
    [SerializeField] private float overTime;
    private bool overTimeActive;

    /// <summary>
    /// True when every held entity is a spell. With nothing held, the first selected card decides
    /// by the type in its unit data; with neither held nor selected cards, the result is false.
    /// </summary>
    public bool PlayerIsHoldingSpell
    {
        get
        {
            if (EntitiesHeldByLocalPlayer.Count > 0)
            {
                bool result = true;
                foreach (Entity entityHeldByLocalPlayer in EntitiesHeldByLocalPlayer)
                {
                    if (entityHeldByLocalPlayer.Model.EntityConfig.EntityType != EntityType.Spell)
                    {
                        result = false;
                    }
                }

                return result;
            }
            else if (CardsSelectedByLocalPlayer.Count > 0)
            {
                // Returns inside the first iteration, so only the first selected card is checked.
                foreach (string cardSelectedByLocalPlayer in CardsSelectedByLocalPlayer)
                {
                    bool result = true;

                    unitData unitDataOfFirstCardInHand = GlobalAppData.instance.unitsDictionary[cardSelectedByLocalPlayer];
                    if (unitDataOfFirstCardInHand.entityType != EntityType.Spell.ToString())
                    {
                        result = false;
                    }

                    return result;
                }
            }

            return false;
        }
    }

    public bool MatchIsReplay
    {
        get
        {
            return GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay;
        }
    }

    /// <summary>
    /// GameWatch times the current phase, first regular time and then overtime; TotalTimeWatch runs
    /// across both phases for the whole match.
    /// </summary>
    private Stopwatch GameWatch;
    private Stopwatch TotalTimeWatch;

    private MatchState _currentGameState;
    public PlayerGlobalInputHandler LocalPlayerInputHandler;

    /// <summary>
    /// Prefab cache keyed by skin id, filled lazily by GetEntityPrefab.
    /// </summary>
    public Dictionary<string, GameObject> EntityPool;
    public List<DropZone> DropZones;

    /// <summary>
    /// Set once preloading finishes; the next OnSyncedUpdate in WaitingForPlayers then calls
    /// StartMatch.
    /// </summary>
    private bool ReadyForMatchStart;

    public bool IsTutorialMatch;
    /// <summary>
    /// True once the seed is known, either from the replay config in Awake or from the randomizer's
    /// OnSeedSet; HandleAllPlayersJoined waits on it.
    /// </summary>
    public bool RandomSeedSet;

    private MatchReplayPlayer MatchPlayer;

    /// <summary>
    /// Set by HandlePlayerLeft so that EndMatch keeps the forced 0 and 3 battle points instead of
    /// recalculating them.
    /// </summary>
    private bool GameEndedDueToConnectionDrop;

    private LevelRPCHandler LevelRPCHandler;

    /// <summary>
    /// Runs before Start and OnSyncedStart: registers the singleton, listens for player count
    /// changes and resolves the seed. In a replay the recorded seed is applied at once; otherwise
    /// the seed the randomizer later picks is written into the match config's UsedSeed and marks
    /// RandomSeedSet.
    /// </summary>
    void Awake()
    {
        _instance = this;
        GameManager.Instance.OnPlayerInMatchCountChanged += HandlePlayerCountChanged;
        GameManager.Instance.OnMatchLoaded();

        OnMatchBegan += AlmeliaDDNAManager.OnMatchBegan;
        OnMatchEnded += AlmeliaDDNAManager.OnMatchEnded;

        //resolve synced players levels
        SyncedPlayerLevels = new Dictionary<PlayerSlot, int>();
        SyncedPlayerHeroIds = new Dictionary<PlayerSlot, string>();

        // Recording is skipped in replays; the warning is logged both when the recorder is absent
        // and when the match is a replay.
        if (MatchSessionRecorder.Instance != null &&
            GameManager.Instance.CurrentMatchConfig.MatchMode != MatchMode.Replay)
        {
            MatchSessionRecorder.Instance.ReadyForNewMatch();
        }
        else
        {
            Debug.LogWarning("Match recorder missing. Unable to record match history.");
        }

        if (MatchIsReplay)
        {
            SeededRandomizer.Instance.SetSeed(GameManager.Instance.CurrentMatchConfig.UsedSeed);
            RandomSeedSet = true;
        }
        else
        {
            SeededRandomizer.Instance.OnSeedSet += ((newSeed) =>
            {
                GameManager.Instance.CurrentMatchConfig.UsedSeed = newSeed;
                RandomSeedSet = true;
            });
        }

        // Falls back to a color scheme loaded from Resources; a missing default only logs an error
        // and leaves UnitColorInfo null.
        if (UnitColorInfo == null)
        {
            Debug.Log("Level: No color scheme defined for units. Loading default color scheme.");
            UnitColorInfo = Resources.Load<LevelUnitColorInfo>("LevelUnitColors_default");
            if (UnitColorInfo == null)
            {
                Debug.LogError("Level: Couldn't find default color scheme to load!");
            }
        }

        LevelRPCHandler = GameObject.Find("LevelRPCHandler")
            .GetComponent<LevelRPCHandler>();

        if (LevelRPCHandler == null)
        {
            Debug.LogError("Level: Missing LevelRPCHandler!");
        }
    }

    /// <summary>
    /// Undoes the GameManager subscription; in replays it also tears down the replay player and
    /// resets Time.timeScale to 1. Then every non-null player is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnPlayerInMatchCountChanged -= HandlePlayerCountChanged;
            GameManager.Instance.HandleMatchSceneUnloaded();
            OnMatchBegan -= AlmeliaDDNAManager.OnMatchBegan;
            if (GameManager.Instance.CurrentMatchConfig != null &&
                GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay)
            {
                if (MatchPlayer != null)
                {
                    MatchPlayer.Destroy();
                }

                SetPlaybackSpeed(1);
            }
        }

        Players.ForEach(x =>
        {
            if (x != null)
            {
                x.Destroy();
            }
        });

        OnGameTimeChanged -= CheckAndApplyForAddedEnergy;
    }

    /// <summary>
    /// Sets the initial state and arms the preload that runs once OnPlayersCreated fires.
    /// </summary>
    public void Start()
    {
        CurrentGameState = MatchState.WaitingForPlayers;
        GameManager.Instance.HandleMatchSceneLoaded();
        OnPlayersCreated += PreloadPlayerUnits;
    }

    /// <summary>
    /// Synced initialization: creates every list, dictionary and watch the rest of the class relies
    /// on, so no method using Players, EntitiesInPlay or DropZones works before it. In a replay it
    /// also builds the replay player from the recorded data and takes the arena level from the
    /// match config.
    /// </summary>
    public override void OnSyncedStart()
    {
        EntitiesInPlay = new List<Entity>();

        Time.timeScale = 1;

        GameWatch = new Stopwatch();
        TotalTimeWatch = new Stopwatch();
        EntityPool = new Dictionary<string, GameObject>();
        Players = new List<Player>();
        PhotonViewIdGenerator.Setup(2, 10000);

        InputHandler.Instance.OnStopDragging += HandleStopDragging;

        EntitiesHeldByLocalPlayer = new List<Entity>();
        GhostsForLocalPlayer = new List<Entity>();
        CardsSelectedByLocalPlayer = new List<string>();
        CardsDraggedByLocalPlayer = new List<DraggedCardInfo>();
        DropZones = new List<DropZone>();
        TrueSync.TrueSyncManager.instance.OnPlayerDisconnected += HandlePlayerDroppedFromTruesync;

        OnGameTimeChanged += CheckAndApplyForAddedEnergy;

        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay)
        {
            MatchPlayer = new MatchReplayPlayer();
            MatchPlayer.Setup(GameManager.Instance.CurrentMatchConfig.ReplayData);
            SetSyncedArenaLevel(GameManager.Instance.CurrentMatchConfig.ArenaLevel);
        }

        OnInitFinished();
    }

    private void HandlePlayerDroppedFromTruesync(string playerName)
    {
        Debug.Log("[SSLog] HandlePlayerDroppedFromTruesync - "+ playerName);
    }

    /// <summary>
    /// Scores a forfeit: the leaving side gets 0 battle points and the remaining side 3, so
    /// selfLeft true gives local 0 and other 3. The match is ended only if it is not already over.
    /// </summary>
    public void HandlePlayerLeft(bool selfLeft)
    {
        if (LocalPlayer != null)
        {
            LocalPlayer.BattlePointsCount = (selfLeft) ? 0 : 3;
        }

        if (OtherPlayer != null)
        {
            OtherPlayer.BattlePointsCount = (selfLeft) ? 3 : 0;
        }

        if (CurrentGameState != MatchState.Over)
        {
            GameEndedDueToConnectionDrop = true;
            EndMatch();
        }
        
        Debug.Log("[SSLog] HandlePlayerLeft - selfLeft:"+selfLeft);
    }

    /// <summary>
    /// Builds neutral buildings and their drop zones in two passes. The first pass creates each
    /// entity and links its drop zones; the second fills each entity's PlayerSideDependentEntities
    /// by id, which needs every neutral entity to exist first. Finally the zones of the definition
    /// with Id dropblock are registered with no owning entity.
    /// </summary>
    private void CreateNeutralElements()
    {
        if (NeutralPlayerBuildings == null)
        {
            return;
        }

        NeutralEntities = new Dictionary<string, Entity>();
        foreach (var posDef in NeutralPlayerBuildings)
        {
            // The Neutral slot has no Player, so nothing pays for these entities.
            var neutralEntity = AddSingleEntityForPlayerAtPos(posDef.EntityId, PlayerSlot.Neutral, posDef.Location,
                SyncedArenaLevel, posDef.AdditionalDataCollection);
            NeutralEntities.Add(posDef.Id, neutralEntity);

            // Each building is expected to have a drop zone definition with the same Id.
            var definitionForEntity =
                NeutralDropZones.Find(x => x.Id == posDef.Id);
            if (definitionForEntity.LinkedDropZones != null)
            {
                foreach (var dropZone in definitionForEntity.LinkedDropZones)
                {
                    dropZone.SetupForEntity(neutralEntity);
                    DropZones.Add(dropZone);
                }
            }
        }

        foreach (var posDef in NeutralPlayerBuildings)
        {
            if (posDef.PlayerSideEntityDependencies != null)
            {
                var entity = NeutralEntities[posDef.Id];
                entity.Model.PlayerSideDependentEntities = new List<Entity>();
                foreach (var id in posDef.PlayerSideEntityDependencies)
                {
                    entity.Model.PlayerSideDependentEntities.Add(NeutralEntities[id]);
                }
            }
        }

        var definition = NeutralDropZones.Find(x => x.Id == "dropblock");
        if (definition.LinkedDropZones == null)
        {
            return;
        }

        foreach (var dropZone in definition.LinkedDropZones)
        {
            dropZone.SetupForEntity(null);
            DropZones.Add(dropZone);
        }
    }

    /// <summary>
    /// One more frame is needed for the seed to be adjusted properly for all players
    /// </summary>
    private void WaitFrameBeforeHandlingAllPlayersJoinedAgain(int ignoredNewSeed)
    {
        StartCoroutine(Co_WaitBeforeHandlePlayersJoined());
    }

    private IEnumerator Co_WaitBeforeHandlePlayersJoined()
    {
        // Yielding 0 resumes on the next frame, which gives the seed the extra frame described
        // above before retrying.
        yield return 0;
        HandleAllPlayersJoined();
    }

    /// <summary>
    /// Entry point once enough players have joined. If the seed is not set yet, it subscribes to
    /// OnSeedSet and returns, retrying one frame after the seed arrives; the unsubscribe at the top
    /// keeps repeated calls from stacking handlers. Then it creates neutral elements, players with
    /// their base buildings, the match definition and the battle point handler, in that order.
    /// </summary>
    private void HandleAllPlayersJoined()
    {
        SeededRandomizer.Instance.OnSeedSet -= WaitFrameBeforeHandlingAllPlayersJoinedAgain;
        if (!RandomSeedSet)
        {
            SeededRandomizer.Instance.OnSeedSet += WaitFrameBeforeHandlingAllPlayersJoinedAgain;
            return;
        }

        // Swap to Player2 camera if needed
        SwitchToLocalPlayerCamera();

        // Neutral elements are created while Players is still empty.
        CreateNeutralElements();

        for (var i = 0; i < NumberOfPlayers; i++)
        {
            var player = CreatePlayerForPos(i);
            Players.Add(player);
            CreateBaseEntitiesForPlayer(player);
        }

        // Fires the preload chain set up in Start, which leads to the intro and to
        // ReadyForMatchStart.
        OnPlayersCreated();

        // The match definition needs both players, so it must follow the loop above.
        MatchDefinition.Setup(Player1, Player2);
        MatchDefinition.OnImmediateWinConditionFullfilled += HandleImmediateWinConditionFullfilled;
        MatchDefinition.OnOvertimeWinConditionFullfilled += HandleOvertimeWinConditionFullfilled;

        BattlePointHandler = new BattlePointHandler();
        BattlePointHandler.Setup(BattlePointCalculatorType);
    }

    /// <summary>
    /// In a replay the first recorded player's name replaces the local user name on the intro
    /// screen. The intro, the camera zoom and the UI setup run as a chain in which each step
    /// unsubscribes itself from the finished event that triggered it.
    /// </summary>
    void PlayIntroAnimation()
    {
        var config = GameManager.Instance.CurrentMatchConfig;
        string matchPlayerName = GameManager.Instance.LocalPlayerUserName;
        if (config.MatchMode == MatchMode.Replay && config.ReplayData != null
                                                 && config.ReplayData.PlayerInfos != null &&
                                                 config.ReplayData.PlayerInfos.Count > 0)
        {
            matchPlayerName = config.ReplayData.PlayerInfos[0].Name;
        }

        Debug.Log("Level: PlayerName is: " + matchPlayerName);
        var matchEnemyName = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name;
        Debug.Log("Level: EnemyName is: " + matchEnemyName);
        MatchIntroScreenHandler.Instance.Setup(matchPlayerName, matchEnemyName, ArenaName);

        MatchIntroScreenHandler.Instance.OnAnimationFinished += PlayCameraAnimation;
        MatchIntroScreenHandler.Instance.StartAnimation();
    }

    void PlayCameraAnimation()
    {
        MatchIntroScreenHandler.Instance.OnAnimationFinished -= PlayCameraAnimation;
        InGameCameraController.Instance.OnZoomInAnimationFinished += HandleZoomInFinished;
        InGameCameraController.Instance.PlayZoomIn();
    }

    void HandleZoomInFinished()
    {
        InGameCameraController.Instance.OnZoomInAnimationFinished -= HandleZoomInFinished;

        if (!IsTutorialMatch) // tutorial match has it's own UI that will be shown
        {
            bool isReplay = GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay;
            bool isCampaign = GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Campaign;
            // Both flags equal not-replay, so player UI and the energy bar show in every
            // non-replay match, campaign included.
            bool isMultiplayerNotReplay = !isReplay;
            bool isNotReplay = !isReplay;
            // Chat is hidden in replays and campaign matches and shown in-match otherwise.
            MatchChatHandler.ShowState chatVisState = (isReplay || isCampaign)
                ? MatchChatHandler.ShowState.Hidden
                : MatchChatHandler.ShowState.InMatch;

            IngameUI.Instance.SetPlayerUIVisibility(isMultiplayerNotReplay, isMultiplayerNotReplay);
            IngameUI.Instance.SetTimerVisibility(true);
            IngameUI.Instance.SetEnergyBarVisibility(isNotReplay);
            IngameUI.Instance.SetEnemyCommanderVisState(true);
            IngameUI.Instance.SetBattlePointerVisibility(true);
            IngameUI.Instance.SetChatVisState(chatVisState);
            IngameUI.Instance.SetPlaybackControllerVisState(isReplay);
        }
    }

    /// <summary>
    /// Keeps the handler for the local faction; in single player every handler is accepted, so the
    /// last one registered becomes LocalPlayerInputHandler.
    /// </summary>
    public void RegisterPlayerInputHandler(PlayerGlobalInputHandler handler)
    {
        if (GameManager.Instance == null)
        {
            return;
        }

        if (handler.PlayerSlot == GameManager.Instance.LocalPlayerFaction ||
            GameManager.IsSinglePlayer)
        {
            LocalPlayerInputHandler = handler;
            OnLocalPlayerInputHandlerRegistered();
        }
    }

    /// <summary>
    /// Builds a Player from the config at index pos. The shared config itself is changed: its base
    /// energy speed is set, and its type becomes Observer in replays or AI for the second slot in
    /// single player.
    /// </summary>
    private Player CreatePlayerForPos(int pos)
    {
        var player = PlayerConfigs[pos];
        player.EnergyGenSpeedBase = GlobalAppData.instance.globalVariableDictionary.GetDefaultPlayerEnergyProduction();

        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay)
        {
            player.Type = PlayerType.Observer;
        }
        else if (GameManager.IsSinglePlayer && pos == 1)
        {
            player.Type = PlayerType.AI;
        }

        int playerLevel = 1;
        var playerHeroId = String.Empty;

        var newPlayer = new Player();
        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay)
        {
            // Maps the slot index onto the replay's recorded player list. If the replay was
            // recorded from Player1, pos 0 reads PlayerInfos[0]; otherwise 1 - pos swaps the
            // order, so pos 0 reads PlayerInfos[1].
            int index = (GameManager.Instance.CurrentMatchConfig.ReplayData.SlotPlayedAt ==
                         PlayerSlot.Player1)
                ? pos
                : (1 - pos);

            playerLevel = GameManager.Instance.CurrentMatchConfig.ReplayData.PlayerInfos[index].Level;
            playerHeroId = GameManager.Instance.CurrentMatchConfig.ReplayData.PlayerInfos[index].PlayedHand.generalID;
        }
        else
        {
            if (SyncedPlayerLevels.ContainsKey(player.Slot))
            {
                playerLevel = SyncedPlayerLevels[player.Slot];
            }

            if (SyncedPlayerHeroIds.ContainsKey(player.Slot))
            {
                playerHeroId = SyncedPlayerHeroIds[player.Slot];
            }
        }

        newPlayer.Setup(player, playerLevel, playerHeroId);
        return newPlayer;
    }

    /// <summary>
    /// Spawns each base building listed in the matching PlayerConfig at its position and level,
    /// then registers the drop zones linked to the drop zone definition with the same Id, owned by
    /// that building.
    /// </summary>
    void CreateBaseEntitiesForPlayer(Player player)
    {
        // Configs are matched by comparing PlayerId with the slot's enum name.
        var definitionsForPlayer =
            PlayerConfigs.Find(x => x.PlayerId == player.Slot.ToString());

        var baseBuildingLevel = GetBaseBuildingLevelForPlayer(player);

        foreach (var buildingPos in definitionsForPlayer.BaseBuildingPositions)
        {
            string id = buildingPos.EntityId;

            var entity = AddSingleEntityForPlayerAtPos(id, player.Slot, buildingPos.Location,
                baseBuildingLevel, buildingPos.AdditionalDataCollection);

            var definitionForEntity =
                definitionsForPlayer.DropZones.Find(x => x.Id == buildingPos.Id);

            if (definitionForEntity.LinkedDropZones != null)
            {
                foreach (var dropZone in definitionForEntity.LinkedDropZones)
                {
                    dropZone.SetupForEntity(entity);
                    DropZones.Add(dropZone);
                }
            }
        }
    }

    /// <summary>
    /// Base buildings use the tournament arena level under tournament settings and the synced arena
    /// level otherwise; the player argument does not change the result.
    /// </summary>
    private int GetBaseBuildingLevelForPlayer(Player player)
    {
        if (UseTournamentSettings)
        {
            return TournamentArenaLevel;
        }

        return SyncedArenaLevel;
    }

    /// <summary>
    /// Triggers setup when one player is present in single player, or two in multiplayer; any other
    /// count does nothing.
    /// </summary>
    private void HandlePlayerCountChanged(int newPlayerCount)
    {
        if (GameManager.IsSinglePlayer)
        {
            if (newPlayerCount == 1)
            {
                HandleAllPlayersJoined();
            }
        }
        else if (newPlayerCount == 2)
        {
            HandleAllPlayersJoined();
        }
    }

    /// <summary>
    /// Switches only when the local faction is Player2; otherwise the cameras are left as they are.
    /// </summary>
    public void SwitchToLocalPlayerCamera()
    {
        if (GameManager.Instance && GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player2)
        {
            CamPlayer1.gameObject.SetActive(false);
            CamPlayer2.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Moves to Running and starts both watches. A GameTime of -1 means unlimited and becomes
    /// positive infinity. The total watch gets GameTime plus overTime plus 10 seconds, for example
    /// 180 + 60 + 10 = 250. Initial time values are broadcast before OnMatchBegan is raised.
    /// </summary>
    void StartMatch()
    {
        // fire tutorial match start only during tutorial
        if (!GameManager.DEBUG_TutorialFinished)
        {
            var tutorialMatchIds = new List<string>()
            {
                "m_00_001", //tutorial part 1
				"m_00_002", //tutorial part 2
				"m_00_003", //tutorial part 3
				"m_00_004", //tutorial part 4
			};
            if (tutorialMatchIds.Contains(GameManager.Instance.CurrentMatchConfig.MissionId))
            {
                GameManager.Instance.FireTutorialMatchStart(GameManager.Instance.CurrentMatchConfig.MissionId);
            }
        }

        Debug.Log("Starting Match");
        CurrentGameState = MatchState.Running;

        if (GameTime == -1)
        {
            GameTime = float.PositiveInfinity;
        }

        GameWatch.Start(GameTime);
        TotalTimeWatch.Start(GameTime + overTime + 10);

        // StartMatch runs once, because the state leaves WaitingForPlayers, so this handler is
        // added once.
        GameWatch.OnTimeIsUp += HandleGameTimeUp;

        OnGameTimeChanged(GameTimeLeft);
        OnPlayTimeChanged(GameWatch.TimePassedSinceStart);
        OnMatchBegan();
    }

    /// <summary>
    /// The order matters: battle points are settled first, DetermineOutcome then stores the result,
    /// rewards and challenge or trophy updates follow, and only then does the state turn Over and
    /// the UI reset. Challenge matches update the current challenge instead of trophies; replays
    /// change neither. OnMatchEnded reports the final battle points of Player1 and Player2.
    /// </summary>
    public void EndMatch()
    {
        var gameManager = GameManager.Instance;

        Debug.Log("EndMatch has been called");


        if (!GameEndedDueToConnectionDrop)
        {
            BattlePointHandler.UpdatePlayerBattlePoints();
        }

        DetermineOutcome();

        gameManager.ListMatchReward();

        if (gameManager.CurrentMatchConfig.MatchType == MatchType.Challenge)
        {
            BackendManager backendManager = BackendManager.Instance;
            CurrentChallengeEvent currentChallenge = backendManager.MyChallengeManager.GetCurrentChallenge();
            if (currentChallenge != null)
            {
                gameManager.AdjustChallengeStatus(currentChallenge.challengeInstanceID);
            }
            else
            {
                Debug.LogError("No current challenge.");
            }
        }
        else if (gameManager.CurrentMatchConfig.MatchMode != MatchMode.Replay)
        {
            gameManager.AdjustPlayerTrophiesIfNecessary();
        }

        // Avoids raising OnGameStateChanged again when the state is already Over.
        if (CurrentGameState != MatchState.Over)
        {
            Debug.Log("Match Over");
            CurrentGameState = MatchState.Over;
        }

        bool isReplay = GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay;
        bool isCampaign = GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Campaign;
        MatchChatHandler.ShowState chatVisState = (isReplay || isCampaign)
            ? MatchChatHandler.ShowState.Hidden
            : MatchChatHandler.ShowState.AfteraMatch;

        InGameCameraController.Instance.PlayZoomOut();
        IngameUI.Instance.SetPlayerUIVisibility(false, false);
        IngameUI.Instance.SetTimerVisibility(false);
        IngameUI.Instance.SetEnergyBarVisibility(false);
        IngameUI.Instance.SetEnemyCommanderVisState(false);
        IngameUI.Instance.SetBattlePointerVisibility(false);
        IngameUI.Instance.SetChatVisState(chatVisState);

        IngameUI.Instance.SetPlaybackControllerVisState(false);
        // Restores normal speed in case a replay was playing faster or slower.
        SetPlaybackSpeed(1);

        OnMatchEnded(Player1.BattlePointsCount, Player2.BattlePointsCount);

        if (!GameManager.DEBUG_TutorialFinished)
        {
            var tutorialMatchIds = new List<string>()
            {
                "m_00_001", //tutorial part 1
				"m_00_002", //tutorial part 2
				"m_00_003", //tutorial part 3
				"m_00_004", //tutorial part 4
			};
            if (tutorialMatchIds.Contains(gameManager.CurrentMatchConfig.MissionId))
            {
                gameManager.FireTutorialMatchEnd(gameManager.CurrentMatchConfig.MissionId);
            }
        }
    }

    /// <summary>
    /// Compares local and other battle points: 2 against 1 is a Win, 1 against 1 a Draw, 0 against
    /// 3 a Lose. PlayerWon is true only for a Win.
    /// </summary>
    void DetermineOutcome()
    {
        bool playerWon = false;
        MatchResultType resultType = MatchResultType.Draw;
        if (LocalPlayer.BattlePointsCount > OtherPlayer.BattlePointsCount)
        {
            playerWon = true;
            resultType = MatchResultType.Win;
        }
        else if (LocalPlayer.BattlePointsCount < OtherPlayer.BattlePointsCount)
        {
            resultType = MatchResultType.Lose;
        }

        Debug.Log("Won? " + playerWon);
        GameManager.Instance.LastMatchResult = new MatchResult
        {
            PlayerWon = playerWon,
            LocalPlayerBattlePoints = LocalPlayer.BattlePointsCount,
            OtherPlayerBattlePoints = OtherPlayer.BattlePointsCount,
            Result = resultType
        };
    }

    /// <summary>
    /// Ends the match only while it is running or in overtime; the condition reported in any other
    /// state is ignored.
    /// </summary>
    private void HandleImmediateWinConditionFullfilled()
    {
        if (CurrentGameState == MatchState.Running || CurrentGameState == MatchState.Overtime)
        {
            Debug.Log("Match definition says immedaite win condition met! End Game.");
            EndMatch();
        }
    }

    /// <summary>
    /// Overtime win conditions count only during overtime.
    /// </summary>
    private void HandleOvertimeWinConditionFullfilled()
    {
        if (CurrentGameState == MatchState.Overtime)
        {
            Debug.Log("Match definition says overtime win condition met! End Game.");
            EndMatch();
        }
    }

    /// <summary>
    /// Overwrites the elapsed time of the current phase only; TotalTimeWatch is left as is.
    /// </summary>
    public void SetGameTime(float newTime)
    {
        GameWatch.TimePassedSinceStart = newTime;
    }

    /// <summary>
    /// When regular time runs out, the match definition decides between overtime and ending.
    /// Overtime replaces GameTime with overTime and restarts the watch, so GameTimeLeft counts down
    /// the overtime; when that also runs out, the match ends.
    /// </summary>
    void HandleGameTimeUp()
    {
        if (CurrentGameState == MatchState.Overtime)
        {
            EndMatch();
        }
        else
        {
            bool goToOvertime = MatchDefinition.GoToOvertimeConditionFullfilled;
            if (goToOvertime)
            {
                Debug.Log("Going into Overtime: " + overTime);
                GameTime = overTime;
                GameWatch.Start(overTime);
                OnGameTimeChanged(GameTimeLeft);
                CurrentGameState = MatchState.Overtime;
                OnOvertimeBegan();
            }
            else
            {
                EndMatch();
            }
        }
    }


    /// <summary>
    /// Detects stalled sync. Once more than ReconnectThreshold seconds pass without OnSyncedUpdate
    /// while Running or in Overtime, the state becomes Reconnect and the prior state is saved.
    /// After a synced update resets the timer, the next frame restores that state. No other state
    /// is switched to Reconnect.
    /// </summary>
    public void Update()
    {
        TimeSinceLastSync += Time.deltaTime;

        if (TimeSinceLastSync > ReconnectThreshold && CurrentGameState != MatchState.Reconnect)
        {
            if (CurrentGameState == MatchState.Running || CurrentGameState == MatchState.Overtime)
            {
                GameStateBeforeReconnect = CurrentGameState;
                CurrentGameState = MatchState.Reconnect;
            }
        }

        if (TimeSinceLastSync <= ReconnectThreshold && CurrentGameState == MatchState.Reconnect)
        {
            CurrentGameState = GameStateBeforeReconnect;
        }
    }

    /// <summary>
    /// Runs on each game time change until time left drops under EnergyGainTime, then unsubscribes
    /// itself so the boost is applied only once. With GameTime 180 and EnergyGainTime 60, the boost
    /// comes at the first update showing less than 60 seconds left.
    /// </summary>
    private void CheckAndApplyForAddedEnergy(float newTime)
    {
        if (newTime < EnergyGainTime)
        {
            OnGameTimeChanged -= CheckAndApplyForAddedEnergy;
            Player1.OneMinuteEnergyGenSpeedBoni();
            Player2.OneMinuteEnergyGenSpeedBoni();
            OnEnergyIncrease();
        }
    }


    /// <summary>
    /// Each synced tick resets the stall timer. The first tick after preloading starts the match;
    /// later ticks, while the phase time has not run out and the match is Running or in Overtime,
    /// update both players, advance both watches and broadcast the new times.
    /// </summary>
    public override void OnSyncedUpdate()
    {
        TimeSinceLastSync = 0f;

        if (ReadyForMatchStart && CurrentGameState == MatchState.WaitingForPlayers)
        {
            StartMatch();
        }
        else if (GameWatch != null && !GameWatch.TimeIsUp
            && (CurrentGameState == MatchState.Running || CurrentGameState == MatchState.Overtime))
        {
            Player1.UpdatePlayer();
            Player2.UpdatePlayer();


            GameWatch.UpdateTime();
            TotalTimeWatch.UpdateTime();
            OnTotalTimePlayedChanged(TotalTimeWatch.TimePassedSinceStart);

            _gameTimeLeft = GameTimeLeft;
            OnGameTimeChanged(GameTimeLeft);
            OnPlayTimeChanged(GameWatch.TimePassedSinceStart);
        }
    }

    /// <summary>
    /// Returns the local profile only for the local faction; any other slot gives null.
    /// </summary>
    private ProfileData GetPlayerProfileForSlot(PlayerSlot playerSlot)
    {
        if (playerSlot == GameManager.Instance.LocalPlayerFaction)
        {
            return GlobalAppData.instance.playerProfile;
        }

        return null;
    }

    /// <summary>
    /// Selection holds one card at a time: a new selection replaces the old one, and listeners get
    /// a count of 1 with the card's cost.
    /// </summary>
    public void SelectCardForLocalPlayer(string cardId)
    {
        CardsSelectedByLocalPlayer.Clear();
        CardsSelectedByLocalPlayer.Add(cardId);

        var unitData = GlobalAppData.instance.unitsDictionary[cardId];

        int extraCosts = unitData.cost;
        OnCardsSelectedAmountChanged(CardsSelectedByLocalPlayer.Count, extraCosts);
    }

    public void ClearSelectedCardsByLocalPlayer()
    {
        CardsSelectedByLocalPlayer.Clear();
        OnCardsSelectedAmountChanged(CardsSelectedByLocalPlayer.Count, 0);
    }

    /// <summary>
    /// Uses the slot's numeric value as an index into Players. Neutral gives null, and so does any
    /// failed lookup, such as an index outside the list or Players not yet created, through the
    /// caught exception.
    /// </summary>
    public Player GetPlayerForSlot(PlayerSlot slot)
    {
        Player p = null;
        if (slot != PlayerSlot.Neutral)
        {
            try
            {
                p = Players[(int)slot];
            }
            catch (Exception)
            {
                return null;
            }
        }

        return p;
    }

    public void ShowPlayerMessage(PlayerSlot slot, int msgId)
    {
        OnPlayerMessage(slot, msgId);
    }

    /// <summary>
    /// Resolves a level: base buildings use the synced arena level, heroes use the tournament
    /// player level or their owner's PlayerLevel, and other cards use their config level. Under
    /// tournament settings, cards with a nonzero cost take the level for their rarity from the
    /// tournament list, while zero-cost cards keep the config level. For the copy-last-card
    /// ability, the computed level is written into config and passed through
    /// GetUnitLevelForCopiedEntity.
    /// </summary>
    public int GetUnitLevelForEntity(EntityConfig config, PlayerSlot slot)
    {
        var level = 1;

        unitData unitData = GlobalAppData.instance.unitsDictionary[config.UniqueID];
        bool isBaseBuilding = unitData.entityType == EntityType.Base.ToString();
        bool isHero = unitData.cardType == CardType.Hero.ToString();

        if (isBaseBuilding)
        {
            return SyncedArenaLevel;
        }
        else if (isHero)
        {
            if (UseTournamentSettings)
            {
                return TournamentPlayerLevel;
            }

            return GetPlayerForSlot(slot).PlayerLevel;
        }
        else
        {
            //is spell or unit
            level = config.Level;
            if (UseTournamentSettings)
            {
                bool isBasicCard = unitData.cost != 0;
                if (isBasicCard)
                {
                    level = TournamentUnitLevelsPerRarity[unitData.rarity];
                }
            }

            if (config.InHandAbility == InHandAbilityType.CopyLastCard)
            {
                // config is changed in place, so the caller's EntityConfig carries the computed
                // level afterwards.
                config.Level = level;
                level = GetUnitLevelForCopiedEntity(config); //mirror spell
            }
        }

        return level;
    }

    /// <summary>
    /// Builds a temporary config at the level the local profile holds for the card, or at the
    /// player's level for heroes, and runs it through GetUnitLevelForEntity; any other card falls
    /// back to level 1 with a warning.
    /// </summary>
    private int GetUnitLevelForLocalPlayer(string entityId)
    {
        unitData unit = GlobalAppData.instance.unitsDictionary[entityId];

        bool isHero = unit.cardType == CardType.Hero.ToString();

        if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(entityId))
        {
            var tmpConfig = EntityConfig.GetConfigForUnitId(entityId,
                GlobalAppData.instance.playerProfile.cardCollection[entityId].level, 0);
            return GetUnitLevelForEntity(tmpConfig, GameManager.Instance.LocalPlayerFaction);
        }
        else if (isHero)
        {
            var tmpConfig = EntityConfig.GetConfigForUnitId(entityId,
                GetPlayerForSlot(GameManager.Instance.LocalPlayerFaction).PlayerLevel, 0);
            return GetUnitLevelForEntity(tmpConfig, GameManager.Instance.LocalPlayerFaction);
        }
        else
        {
            Debug.LogWarning("Playing card that is neither a base building, hero unit, nor in players card collection!");
            return 1;
        }
    }

    /// <summary>
    /// Reads the first dragged card, so CardsDraggedByLocalPlayer needs at least one entry; the
    /// rarity of that card's unit and the given level decide the spawn level.
    /// </summary>
    int GetUnitLevelForCopiedEntity(EntityConfig cardConfig)
    {
        var unitDataOfOriginallyDraggedCard =
            GlobalAppData.instance.unitsDictionary[CardsDraggedByLocalPlayer[0].UnitToCreateId];

        var resultingUnitLevel = EntityConfig.GetSpawnLevelForMirroredCard(unitDataOfOriginallyDraggedCard.rarity,
            cardConfig.Level);
        return resultingUnitLevel;
    }


    /// <summary>
    /// Spells may drop anywhere inside the level bounds, tested against the collider's bounds in
    /// 2D.
    /// </summary>
    private bool PosIsAllowedToDropSpell(Vector3 pos)
    {
        if (TotalLevelDimensions.Collider.bounds.Contains(pos.ToVector2()))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Units may drop only inside a drop zone that lists the local faction among its allowed
    /// players.
    /// </summary>
    private bool PosIsAllowedToDropUnit(Vector3 pos)
    {
        List<DropZone> playerInValidDropZones =
            Instance.DropZones.FindAll(
                x => (x).PlayersAllowedToDrop.Contains(GameManager.Instance.LocalPlayerFaction));

        foreach (var dropZone in playerInValidDropZones)
        {
            if (dropZone.Collider.bounds.Contains(pos.ToVector2()))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// If the card never left the deck, the held entities are destroyed and cleared, which also
    /// empties the list, so nothing is dropped below. An optional callback, used once and then
    /// reset, may return a unit id that replaces the held entity's id in the drop.
    /// </summary>
    void HandleStopDragging(Vector3 ignoredMousePos)
    {
        // Drop energy points if needed
        if (!CardDragHandler.Instance.DraggedCardLeftDeck)
        {
            HandleUnableToDropDraggedUnits(false);
            ClearHeldEntities();
        }

        var secondUnitId = string.Empty;
        if (CardDragHandler.Instance.StopDragCallback != null)
        {
            secondUnitId = CardDragHandler.Instance.StopDragCallback();
            CardDragHandler.Instance.StopDragCallback = null;
        }

        if (EntitiesHeldByLocalPlayer.Count > 0)
        {
            DropEntitiesHeldByPlayer(secondUnitId);
        }
    }

    /// Basic entity creation functions
    public Entity AddSingleEntityForPlayerAtPos(string cardId, PlayerSlot slot, Transform targetTransform,
        int level, List<StringToStringMapping> additionalData)
    {
        // Creates one entity at a transform for placed buildings. A creation error is logged and
        // gives null. Otherwise rotation and extra data are applied, the owning player pays if
        // there is one, the entity is dropped and assigned id -1 with the seeded flag, and
        // OnEntityCreated is raised with no master.
        Entity entity = null;
        try
        {
            entity = CreateBasicEntity(cardId, slot, EntityActionState.Idle, targetTransform.position, level);
        }
        catch (Exception exception)
        {
            ShowCreateEntityExceptionErrorMsg(cardId, slot, level, exception);
        }

        if (entity == null)
        {
            return null;
        }

        entity.transform.rotation = targetTransform.rotation;
        entity.Model.EvaluateAdditionalData(additionalData);

        if (entity != null)
        {
            var player = GetPlayerForSlot(slot);
            if (player != null)
            {
                player.PayForEntity(entity);
            }

            entity.Model.DropEntity();
            entity.AssignId(-1, true);
        }

        OnEntityCreated(entity, null);

        return entity;
    }

    /// <summary>
    /// Ghosts are held entities left in place after a local drop. Each is signalled as removed and
    /// its object destroyed, null entries are logged and skipped, and the list is cleared.
    /// </summary>
    private void DestroyGhosts()
    {
        foreach (Entity ghost in GhostsForLocalPlayer)
        {
            if (ghost == null)
            {
                Debug.LogError("Level->DestroyGhosts: ghost is already null");
                continue;
            }

            ghost.Model.FireOnRemove();
            Destroy(ghost.gameObject);
        }

        GhostsForLocalPlayer.Clear();
    }

    /// <summary>
    /// Runs only once, because it unsubscribes itself before starting the preload coroutine.
    /// </summary>
    void PreloadPlayerUnits()
    {
        OnPlayersCreated -= PreloadPlayerUnits;
        StartCoroutine(Co_PreLoadUnits());
    }

    /// <summary>
    /// Collects the unit ids this match can spawn: the local deck and hero stages, then either both
    /// replay hands, the AI's deck and hero stages, or the multiplayer enemy's deck and commander
    /// hero stages. Each prefab is instantiated far off screen and deactivated, one per frame, and
    /// a failing id is logged and skipped. Ids from the local deck and hero stages are added
    /// without duplicate checks.
    /// </summary>
    private IEnumerator Co_PreLoadUnits()
    {
        var unitsToPreload = new List<string>();

        PlayerCardsHandler.Instance.PlayerDeck.ForEach(x => unitsToPreload.Add(x));

        LocalPlayer.HeroMechanic.HeroUnitIdsPerStage.ForEach(x => unitsToPreload.Add(x));

        var matchConfig = GameManager.Instance.CurrentMatchConfig;
        if (matchConfig.MatchMode == MatchMode.Replay)
        {
            foreach (ReplayInfo.PlayerInfo replayPlayerInfo in matchConfig.ReplayData.PlayerInfos)
            {
                replayPlayerInfo.PlayedHand.unitIDs.ForEach(x =>
                {
                    if (!unitsToPreload.Contains(x))
                    {
                        unitsToPreload.Add(x);
                    }
                });

                if (!unitsToPreload.Contains(replayPlayerInfo.PlayedHand.specialUnitID))
                {
                    unitsToPreload.Add(replayPlayerInfo.PlayedHand.specialUnitID);
                }
            }
        }
        else if ((matchConfig.IsVsNPCMatch) || (GameManager.Instance.CurrentMatchConfig.MatchType == MatchType.Raid))
        {
            OtherPlayer.AI.OwnDeck.ForEach(x =>
            {
                if (!unitsToPreload.Contains(x))
                {
                    unitsToPreload.Add(x);
                }
            });

            OtherPlayer.HeroMechanic.HeroUnitIdsPerStage.ForEach(x =>
            {
                if (!unitsToPreload.Contains(x))
                {
                    unitsToPreload.Add(x);
                }
            });
        }
        else //MP-match
        {
            for (int i = 0; i < GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck.Count; i++)
            {
                if (!unitsToPreload.Contains(GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck[i]))
                {
                    unitsToPreload.Add(GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck[i]);
                }
            }

            var commanderHeroUnitsSerialized =
                GlobalAppData.instance.commanderDataDictionary[
                    GameManager.Instance.CurrentMatchConfig.EnemyInfo.CommanderId].heroUnitIdsPerStage;
            // The commander data stores hero unit ids as one string separated by ':'.
            List<string> heroUnitsList = DeserializationHelper.DeserializeElementList(commanderHeroUnitsSerialized, ':');
            heroUnitsList.ForEach(x =>
            {
                if (!unitsToPreload.Contains(x))
                {
                    unitsToPreload.Add(x);
                }
            });
        }

        foreach (var skinId in unitsToPreload)
        {
            try
            {
                var prefabForEntity = GetEntityPrefab(skinId);
                var go = InstantiateLocalObjectAtPos(prefabForEntity,
                    new Vector3(-1000, 0));
                go.SetActive(false);
            }
            catch (Exception)
            {
                Debug.LogError("Level: Unable to preload unit with skinId: " + skinId);
            }

            yield return 0;
        }

        FinishedPreloadingStuff();
    }

    /// <summary>
    /// Also detaches from the asset provider event. The match starts on the next synced update
    /// after ReadyForMatchStart is set, however far the intro has played.
    /// </summary>
    void FinishedPreloadingStuff()
    {
        AssetProvider.Instance.OnAssetsPreloaded -= FinishedPreloadingStuff;
        PlayIntroAnimation();
        ReadyForMatchStart = true;
    }

    /// <summary>
    /// Spawns a card's units for any slot at a position, one entity per unit count, each offset by
    /// its formation position and built at the card's total level for unitLevel. Each entity gets
    /// an id unless this is a local spawn, is dropped, and is announced with the entity matching
    /// minionMasterId as its master. The energy cost comes from energyOverrideValue, or from the
    /// first created entity's CPCost when that is -1. The entity from the last loop pass is
    /// returned.
    /// </summary>
    public Entity AddEntitiesForPlayerAtPos(string cardId, PlayerSlot slot, Vector3 pos, int unitLevel,
        bool hasGhost = true, int energyOverrideValue = -1, int minionMasterId = -1, bool isPlayedCard = false,
        int overrideId = -1, bool useSeededRandom = true, bool isLocalSpawn = false)
    {
        Entity entity = null;
        var cardInformation = GlobalAppData.instance.unitsDictionary[cardId];
        int unitCount = cardInformation.count;
        int pointCount = cardInformation.TotalLevel(unitLevel);

        var player = GetPlayerForSlot(slot);

        int energyPoints = energyOverrideValue;

        for (int i = 0; i < unitCount; i++)
        {
            var formations = SpawnFormationsLevelDefinition.GetFormationsForUnitCount(unitCount);
            var formationPos = formations.Positions[i];

            try
            {
                entity = CreateBasicEntity(cardId, slot, EntityActionState.Idle, pos + formationPos.ToVector3(),
                    pointCount, isPlayedCard);
            }
            catch (Exception exception)
            {
                ShowCreateEntityExceptionErrorMsg(cardId, slot, pointCount, exception);
            }

            if (entity != null)
            {
                if (!isLocalSpawn)
                {
                    entity.AssignId(overrideId, useSeededRandom);
                }

                entity.Model.DropEntity();

                if (energyPoints == -1)
                {
                    // set energy requirement if there is no level override
                    energyPoints = entity.Model.EntityConfig.CPCost;
                }

                Entity entityWithMasterPhotonId = GetEntityWithPhotonId(minionMasterId);
                OnEntityCreated(entity, entityWithMasterPhotonId);
            }
        }

        // In single player the second slot pays here; the local player's energy is taken in
        // DropEntitiesHeldByPlayer.
        if (GameManager.IsSinglePlayer && player.Slot == PlayerSlot.Player2)
        {
            player.AdjustEnergyPoints(-energyPoints);
        }

        // The synced spawn replaces the local ghosts left by the drop.
        if (hasGhost)
        {
            DestroyGhosts();
        }

        // Only played cards are reported to the recorder event, with the passed unitLevel rather
        // than the total level.
        if (isPlayedCard)
        {
            var playCardConfig = new MatchSessionRecorder.CardPlayActionConfig
            {
                CardId = cardId,
                CardLevel = unitLevel,
                SpawnPosition = pos,
                PlayerSlot = slot
            };
            OnPlayerUsedCard(playCardConfig);
        }

        OnSyncedPlayerSpawnedUnit(slot, cardId, pointCount);

        return entity;
    }

    /// <summary>
    /// Creates held preview entities for a dragged card at level 1 around the cursor, one per unit
    /// in formation; a creation error stops the method. Costs add up in TotalCostsForCardsInHand
    /// across dragged cards. In multiplayer each preview's PhotonView component is removed. The UI
    /// gets the offset from the first entity to the mean x of all units: units at x 1, 2 and 6 give
    /// mean 3 and offset (2, 0). The drop handle uses the last unit's collider size, doubled for
    /// multi-unit cards.
    /// </summary>
    public void AddEntityForPlayerInHand(string cardId, string skinId, int extraCosts, PlayerSlot slot)
    {
        var draggedCardInfo = new DraggedCardInfo
        {
            OriginalCardId = cardId,
            UnitToCreateId = skinId,
            ExtraCosts = extraCosts
        };

        CardsDraggedByLocalPlayer.Add(draggedCardInfo);

        int level = 1;
        EntityConfig entityConfig = GetEntityConfigForCardId(cardId, level, skinId);
        int unitCount = entityConfig.Count;

        TotalCostsForCardsInHand += entityConfig.CPCost + extraCosts;

        float widthOfDropCollider = 1;
        float heightOfDropCollider = 1;
        Entity entity = null;

        float totalX = 0f;
        
        for (int i = 0; i < unitCount; i++)
        {
            var formations = SpawnFormationsLevelDefinition.GetFormationsForUnitCount(unitCount);
            var formationPos = formations.Positions[i];

            var spawnPos = InputHandler.Instance.GetMouseWorldPos().ToVector2() + formationPos;

            Entity entityForCurrUnitcount = null;

            try
            {
                entityForCurrUnitcount = CreateBasicEntity(cardId, slot, EntityActionState.HeldByPlayer, spawnPos.ToVector3(),
                    level, false, true);
            }
            catch (Exception exception)
            {
                ShowCreateEntityExceptionErrorMsg(cardId, slot, level, exception);
                return;
            }

            if (entityForCurrUnitcount != null)
            {
                if (i == 0)
                {
                    entity = entityForCurrUnitcount;
                }

                if (GameManager.IsMultiplayer
                    && entityForCurrUnitcount.GetComponent<PhotonView>() != null)
                {
                    Destroy(entityForCurrUnitcount.GetComponent<PhotonView>());
                }

                entityForCurrUnitcount.View.SetFormationPos(formationPos);

                EntitiesHeldByLocalPlayer.Add(entityForCurrUnitcount);
                OnEntitiesInHandAmountChanged(EntitiesHeldByLocalPlayer.Count, TotalCostsForCardsInHand);

                entityForCurrUnitcount.Model.CanBeDropped = true;
                entityForCurrUnitcount.gameObject.layer = LayerMask.NameToLayer("HeldEntity");

                var entityCollider = entityForCurrUnitcount.BodyCollider;
                if (entityCollider != null)
                {
                    entityCollider.enabled = true;
                    var entityRigidbody = entityCollider.GetComponent<Rigidbody2D>();
                    entityRigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
                    widthOfDropCollider = entityCollider.bounds.size.x;
                    heightOfDropCollider = entityCollider.bounds.size.y;
                }

                var extraPosOffset = entityForCurrUnitcount.transform.position.x;

                totalX += extraPosOffset;
            }

        }

        totalX /= unitCount;

        var originalPos = entity.transform.position;
        var cost = new Vector2(totalX - originalPos.x, 0);

        IngameUI.Instance.CreateUnitInfoUIElement(entity, extraCosts, cost);
        
        if (unitCount > 1)
        {
            widthOfDropCollider *= 2;
            heightOfDropCollider *= 2;
        }

        InputHandler.Instance.SetupDropHandle(widthOfDropCollider, heightOfDropCollider, entityConfig.UnitType);
    }

    /// <summary>
    /// Logs id, level, slot, message and stack trace; callers then continue with a null entity.
    /// </summary>
    private static void ShowCreateEntityExceptionErrorMsg(string entityId, PlayerSlot slot, int level, Exception exception)
    {
        var compoundInfoString =
            $"UnitInfo - Id: {entityId}, Level: {level}, ForPlayer: {slot.ToString()}";
        Debug.LogError(
            $"There was an error when trying to create an entity unit: \n" + compoundInfoString + "\n ExcpeptionMessage: " +
            exception.Message + "\n Stack: " + exception.StackTrace);
    }

    private int GetUnitAmountForEntityId(string entityId)
    {
        var entityConfig = GetEntityConfigForCardId(entityId, 1, 0);
        return entityConfig.Count;
    }

    private Entity CreateBasicEntity(string cardId, PlayerSlot slot, EntityActionState startingState, int level)
    {
        return CreateBasicEntity(cardId, slot, startingState, Vector3.zero, level);
    }

    /// <summary>
    /// Resolves the skin prefab and skin index for the slot, instantiates the prefab and sets it
    /// up; a missing prefab is logged and gives null.
    /// </summary>
    private Entity CreateBasicEntity(string cardId, PlayerSlot slot, EntityActionState startingState, Vector3 spawnPos,
        int level, bool isCard = false, bool isGhost = false)
    {
        GameObject prefab;
        var skinId = GetCardEntityIdForSlot(cardId, slot);
        var skinIndex = GetCardSkinIndexForSlot(cardId, slot);

        prefab = GetEntityPrefab(skinId);
        if (prefab == null)
        {
            Debug.LogError("Cannot create entity: Pooled prefab could not be found for id: " + skinId);
            return null;
        }

        var prefabName = prefab.name;

        GameObject newGO = null;
        newGO = InstantiateLocalObjectAtPos(prefab, spawnPos);

        return newGO ? SetupEntity(newGO, cardId, skinIndex, slot, startingState, level, isGhost, isCard) : null;
    }

    /// <summary>
    /// Neutral and unknown slots use skin 0. The local player's skin comes from the profile's card
    /// collection, defaulting to 0. The other player's skin is found by the card's index in the
    /// enemy deck and read from the parallel CardSkins list, so a card at deck index 3 uses
    /// CardSkins[3].
    /// </summary>
    private int GetCardSkinIndexForSlot(string cardId, PlayerSlot slot)
    {
        bool localCard = false;

        switch (slot)
        {
            case PlayerSlot.Neutral:
                return 0;
            case PlayerSlot.Player1:
                if (GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player1)
                {
                    localCard = true;
                }

                break;
            case PlayerSlot.Player2:
                if (GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player2)
                {
                    localCard = true;
                }

                break;
            default:
                return 0;
        }

        if (localCard)
        {
            int skinIndexForLocalCard = 0;
            if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(cardId))
            {
                skinIndexForLocalCard = GlobalAppData.instance.playerProfile.cardCollection[cardId].skinIndex;
            }

            return skinIndexForLocalCard;
        }
        else
        {
            var skinIndexForEnemyCard = 0;
            int cardIndexInEnemyDeck = 0;
            if (GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck != null
                && GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardSkins != null)
            {
                cardIndexInEnemyDeck = GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck.IndexOf(cardId);
                if (cardIndexInEnemyDeck > -1)
                {
                    skinIndexForEnemyCard = GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardSkins[cardIndexInEnemyDeck];
                }
            }

            return skinIndexForEnemyCard;
        }
    }

    /// <summary>
    /// Chooses the prefab skin id. Ids missing from the unit data are returned unchanged, and
    /// Neutral uses the default skin. In replays the recorded card infos of PlayerInfos[0] for the
    /// local side and PlayerInfos[1] for the other side pick the skin, falling back to the local
    /// active skin. In live matches the local side uses its active skin and the other side the
    /// enemy deck's skin, or the default when the card is not in that deck.
    /// </summary>
    private string GetCardEntityIdForSlot(string cardId, PlayerSlot slot)
    {
        if (!GlobalAppData.instance.unitsDictionary.ContainsKey(cardId))
        {
            return cardId;
        }

        var unitDataForCard = GlobalAppData.instance.unitsDictionary[cardId];
        var skinId = unitDataForCard.DefaultPrefabSkin;

        bool localCard = false;

        switch (slot)
        {
            case PlayerSlot.Neutral:
                skinId = unitDataForCard.DefaultPrefabSkin;
                return skinId;
            case PlayerSlot.Player1:
                if (GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player1)
                {
                    localCard = true;
                }

                break;
            case PlayerSlot.Player2:
                if (GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player2)
                {
                    localCard = true;
                }

                break;
            default:
                return skinId;
        }

        if (localCard)
        {
            if (MatchIsReplay)
            {
                if (GameManager.Instance.CurrentMatchConfig.ReplayData.PlayerInfos[0].CardInfos.ContainsKey(
                    unitDataForCard.uniqueID))
                {
                    var cardCollectionInfo =
                        GameManager.Instance.CurrentMatchConfig.ReplayData.PlayerInfos[0].CardInfos[
                            unitDataForCard.uniqueID];
                    skinId = unitDataForCard.GetPrefabSkinForIndex(cardCollectionInfo.skinIndex);
                }
                else
                {
                    skinId = unitDataForCard.ActivePrefabSkinForLocalPlayer;
                }
            }
            else
            {
                skinId = unitDataForCard.ActivePrefabSkinForLocalPlayer;
            }
        }
        else
        {
            if (MatchIsReplay)
            {
                if (GameManager.Instance.CurrentMatchConfig.ReplayData.PlayerInfos[1].CardInfos.ContainsKey(
                    unitDataForCard.uniqueID))
                {
                    var cardCollectionInfo =
                        GameManager.Instance.CurrentMatchConfig.ReplayData.PlayerInfos[1].CardInfos[
                            unitDataForCard.uniqueID];
                    skinId = unitDataForCard.GetPrefabSkinForIndex(cardCollectionInfo.skinIndex);
                }
                else
                {
                    skinId = unitDataForCard.ActivePrefabSkinForLocalPlayer;
                }
            }
            else
            {
                int skinIndexForEnemyCard = 0;
                int cardIndexInEnemyDeck = 0;
                if (GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck != null
                    && GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardSkins != null)
                {
                    cardIndexInEnemyDeck =
                        GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck.IndexOf(cardId);
                    if (cardIndexInEnemyDeck > -1)
                    {
                        skinIndexForEnemyCard =
                            GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardSkins[cardIndexInEnemyDeck];
                        skinId = unitDataForCard.GetPrefabSkinForIndex(skinIndexForEnemyCard);
                        return skinId;
                    }
                }

                skinId = unitDataForCard.DefaultPrefabSkin;
            }
        }

        return skinId;
    }

    GameObject InstantiateLocalObjectAtPos(GameObject prefab, Vector3 spawnPos)
    {
        return Instantiate(prefab, spawnPos, Quaternion.identity);
    }

    /// <summary>
    /// Links the entity to its card and sets up model, controller and view in that order, then
    /// registers it with its owner. It is tracked in EntitiesInPlay unless it starts held by the
    /// player, so held previews are not tracked.
    /// </summary>
    public Entity SetupEntity(GameObject newGO, string cardId, int skinIndex, PlayerSlot slot, EntityActionState startingState, int level,
        bool isGhost, bool isCard)
    {
        var entity = newGO.GetComponent<Entity>();
        var model = entity.Model;
        entity.EntityId = cardId;
        SetupModel(model, cardId, skinIndex, slot, startingState, level, isGhost);

        var controller = entity.Controller;
        controller.Initialize();

        var view = entity.View;
        view.Initialize();

        Player player = GetPlayerForSlot(slot);
        if (player != null)
        {
            player.AddEntity(entity, isCard);
        }

        if (entity.Model.CurrentActionState != EntityActionState.HeldByPlayer)
        {
            AddEntityToList(entity);
        }

        return entity;
    }

    /// <summary>
    /// For player entities the patrol target is the waypoint nearest to the opposing player's base
    /// building with the fixed entity id below; the opponent's config is at index 1 minus the
    /// slot's value. Neutral entities get no patrol target.
    /// </summary>
    private void SetupModel(EntityModel model, string cardId, int skinIndex, PlayerSlot slot, EntityActionState startingState, int level,
        bool isGhost)
    {
        EntityConfig config = GetEntityConfigForCardId(cardId, level, skinIndex);

        model.CurrentActionState = startingState;

        GameObject patrolTarget = null;
        if (slot != PlayerSlot.Neutral)
        {
            var patrolGotoDef = PlayerConfigs[1 - (int)slot].BaseBuildingPositions
                .Find(x => x.EntityId == "ud_0_01");
            var closestWaypoint = WaypointHandler.Instance.FindClosestWaypoint(patrolGotoDef.Location.position);
            patrolTarget = closestWaypoint.gameObject;
        }

        model.IsGhost = isGhost;
        model.Setup(config, patrolTarget);
        model.PlayerSlotBelongingTo = slot;
    }

    /// <summary>
    /// Removal and instant destroy both lead to RemoveEntityFromList, which unsubscribes both
    /// handlers, so each entity is removed at most once per AddEntityToList.
    /// </summary>
    public void AddEntityToList(Entity entity)
    {
        EntitiesInPlay.Add(entity);
        entity.Model.OnRemove += HandleEntityRemoved;
        entity.Model.OnInstantDestroy += HandleEntityRemoved;
    }

    public void RemoveEntityFromList(Entity entity)
    {
        EntitiesInPlay.Remove(entity);
        OnEntityRemovedFromPlay(entity);
        entity.Model.OnRemove -= HandleEntityRemoved;
        entity.Model.OnInstantDestroy -= HandleEntityRemoved;
    }

    private void HandleEntityRemoved(Entity entity)
    {
        RemoveEntityFromList(entity);
    }

    /// <summary>
    /// Has three outcomes, decided by energy. With enough energy, droppable held entities become
    /// idle ghosts. When all of them are droppable, the spawn is queued at the first entity's
    /// position minus its formation offset and the total cost is paid; otherwise nothing is queued
    /// and the cost stays 0. If energy is short by more than WAIT_FOR_ENERGY_RANGE, the previews
    /// are destroyed and the drop fails; otherwise a coroutine waits and retries. With a cost of 5,
    /// energy 4.6 waits and energy 4.4 fails.
    /// </summary>
    public void DropEntitiesHeldByPlayer(string overrideUnitId = "")
    {
        var localPlayer = GetPlayerForSlot(GameManager.Instance.LocalPlayerFaction);
        if (localPlayer.CurrentEnergyPoints >= TotalCostsForCardsInHand)
        {
            int energyCost = 0;
            bool everythingValid = true;
            foreach (Entity entityHeldByPlayer in EntitiesHeldByLocalPlayer)
            {
                if (entityHeldByPlayer.Model.CanBeDropped)
                {
                    entityHeldByPlayer.Model.CurrentActionState = EntityActionState.Idle;
                    GhostsForLocalPlayer.Add(entityHeldByPlayer);
                    OnUnitDroppedSuccessful();
                }
                else
                {
                    everythingValid = false;
                }
            }

            if (CardsDraggedByLocalPlayer.Count == 0 || EntitiesHeldByLocalPlayer.Count == 0)
            {
                Debug.LogError("DropEntitiesHeldByPlayer was called, but entity selection lists were empty!");
                return;
            }

            // The level comes from the first dragged card's original id, not from the override id.
            var playedUnitLevel = GetUnitLevelForLocalPlayer(CardsDraggedByLocalPlayer[0].OriginalCardId);

            if (everythingValid)
            {
                var entityHeldByLocalPlayer = EntitiesHeldByLocalPlayer[0];
                var entityPos = entityHeldByLocalPlayer.transform.position;
                var spawnPos = entityPos.ToVector2() - entityHeldByLocalPlayer.View.FormationPos;

                var cardId = string.IsNullOrEmpty(overrideUnitId)
                    ? entityHeldByLocalPlayer.Model.EntityConfig.UniqueID
                    : overrideUnitId;

                energyCost = TotalCostsForCardsInHand;
                RegisterUnitSpawn(cardId, spawnPos, playedUnitLevel, energyCost, null, true);
            }

            localPlayer.AdjustEnergyPoints(-energyCost);

            ShowEnergyCostEffect(EntitiesHeldByLocalPlayer[0].transform.position.ToVector2(), LocalPlayer.Slot, energyCost);

            var playedCards = new List<string>();
            CardsDraggedByLocalPlayer.ForEach(x => playedCards.Add(x.OriginalCardId));
            OnCardsPlayedSuccessfull(playedCards, playedUnitLevel);
            CardsDraggedByLocalPlayer.Clear();

            ClearHeldEntities();
        }
        else if (localPlayer.CurrentEnergyPoints + WAIT_FOR_ENERGY_RANGE < TotalCostsForCardsInHand)
        {
            HandleUnableToDropDraggedUnits(true);

            OnNotEnoughEnegry();
            ClearHeldEntities();
        }
        else
        {
            StartCoroutine(Co_WaitForEnoughEnergyAndDropUnits(overrideUnitId));
        }
    }

    /// <summary>
    /// Polls once per frame until energy covers the cost, then reruns the drop, which now takes the
    /// enough-energy branch.
    /// </summary>
    private IEnumerator Co_WaitForEnoughEnergyAndDropUnits(string overrideUnitId)
    {
        while (LocalPlayer.CurrentEnergyPoints < TotalCostsForCardsInHand)
        {
            yield return 0;
        }

        DropEntitiesHeldByPlayer(overrideUnitId);
    }

    /// <summary>
    /// Spawns nothing itself: the unit is queued on the local input handler, which must already be
    /// registered.
    /// </summary>
    public void RegisterUnitSpawn(string entityId, Vector2 spawnPos, int unitLevel, int energyCost, Entity spawningEntity = null,
        bool isPlayerCard = false)
    {
        LocalPlayerInputHandler.QueueUnitToSync(entityId, spawnPos, unitLevel, energyCost, spawningEntity, isPlayerCard);
    }

    /// <summary>
    /// Building, Ground and Air units return to the layer named after their type; every other type
    /// goes to Default.
    /// </summary>
    private static void SetEntityToOriginalLayer(Entity entityHeldByPlayer)
    {
        string layerName = "Default";
        switch (entityHeldByPlayer.Model.EntityConfig.UnitType)
        {
            case UnitType.Building:
            case UnitType.Ground:
            case UnitType.Air:
                layerName = entityHeldByPlayer.Model.EntityConfig.UnitType.ToString();
                break;
            default:
                layerName = "Default";
                break;
        }

        entityHeldByPlayer.gameObject.layer = LayerMask.NameToLayer(layerName);
    }

    /// <summary>
    /// Only forgets the held entities and costs; the entities themselves are not destroyed here.
    /// </summary>
    void ClearHeldEntities()
    {
        EntitiesHeldByLocalPlayer.Clear();
        CardsDraggedByLocalPlayer.Clear();
        OnEntitiesInHandAmountChanged(0, 0);
        TotalCostsForCardsInHand = 0;
    }

    /// <summary>
    /// Destroys each held preview's model, then reports the failed drop and whether missing energy
    /// caused it.
    /// </summary>
    void HandleUnableToDropDraggedUnits(bool notEnoughEnergy)
    {
        foreach (Entity entityHeldByPlayer in EntitiesHeldByLocalPlayer)
        {
            entityHeldByPlayer.Model.Destroy();
        }

        OnUnitDroppedFailed();
        OnCardsPlayedUnsuccessfull(notEnoughEnergy);
    }

    /// <summary>
    /// A revived entity that is no longer in EntitiesInPlay is tracked again before OnEntityRevived
    /// is raised.
    /// </summary>
    public void FireEntityRevived(Entity revivedEntity)
    {
        if (!EntitiesInPlay.Contains(revivedEntity))
        {
            Debug.LogWarning("Level: revived entity was not tracked by level anymore!");
            AddEntityToList(revivedEntity);
        }

        OnEntityRevived(revivedEntity);
    }

    public void FireEntityHiddenStateChanged(Entity entity)
    {
        OnEntityHideStateChanged(entity);
    }

    /// <summary>
    /// Once app data is Ready, both overloads build the config from unit id, level and skin index.
    /// If that lookup fails or the data isn't ready, the fallback logs an error and returns null.
    /// </summary>
    public EntityConfig GetEntityConfigForCardId(string cardId, int level, int skinIndex)
    {
        if (GlobalAppData.instance != null && GlobalAppData.instance.status == GlobalAppData.DataStatus.Ready)
        {
            EntityConfig fromServer = EntityConfig.GetConfigForUnitId(cardId, level, skinIndex);
            if (fromServer != null)
            {
                return fromServer;
            }

            Debug.Log("Level: couldn't find cardInstance for: " + cardId + ". Using dummy data instead.");
        }

        return GetDummyConfigForId(cardId);
    }

    /// <summary>
    /// This overload first converts the skin id to its index in the unit data.
    /// </summary>
    public EntityConfig GetEntityConfigForCardId(string cardId, int level, string skinId)
    {
        if (GlobalAppData.instance != null && GlobalAppData.instance.status == GlobalAppData.DataStatus.Ready)
        {
            var unitData = GlobalAppData.instance.unitsDictionary[cardId];
            var skinIndex = unitData.GetIndexForSkinId(skinId);
            EntityConfig fromServer = EntityConfig.GetConfigForUnitId(cardId, level, skinIndex);
            if (fromServer != null)
            {
                return fromServer;
            }

            Debug.Log("Level: couldn't find cardInstance for: " + cardId + ". Using dummy data instead.");
        }

        return GetDummyConfigForId(cardId);
    }

    private EntityConfig GetDummyConfigForId(string id)
    {
        Debug.LogError("Level: Getting dummy config is no longer supported.");
        return null;
    }

    /// <summary>
    /// Loads Units/ plus the skin id from Resources on the first request and caches it; a failed
    /// load logs and returns null without caching, so it is tried again on the next request.
    /// </summary>
    public GameObject GetEntityPrefab(string skinId)
    {
        if (!EntityPool.ContainsKey(skinId))
        {
            // no spawning available, the id has to exist otherwise we throw null
            var go = Resources.Load("Units/" + skinId) as GameObject;

            if (go == null)
            {
                Debug.LogError("Level: couldn't load prefab for prefab-id: " + skinId);
                return null;
            }

            EntityPool.Add(skinId, go);
        }

        return EntityPool[skinId];
    }

    /// <summary>
    /// Dictionary.Add throws when the slot already has a level, so each slot is set once per match.
    /// Tournament settings replace the given level with the tournament player level.
    /// </summary>
    public void SetPlayerLevel(PlayerSlot playerFaction, int level)
    {
        if (UseTournamentSettings)
        {
            SyncedPlayerLevels.Add(playerFaction, TournamentPlayerLevel);
        }
        else
        {
            SyncedPlayerLevels.Add(playerFaction, level);
        }
    }

    /// <summary>
    /// As with SetPlayerLevel, a second call for the same slot throws.
    /// </summary>
    public void SetPlayerHeroId(PlayerSlot playerFaction, string heroId)
    {
        SyncedPlayerHeroIds.Add(playerFaction, heroId);
    }

    /// <summary>
    /// Under tournament settings the synced level becomes the tournament arena level, while the
    /// match config always stores the level passed in.
    /// </summary>
    public void SetSyncedArenaLevel(int level)
    {
        if (UseTournamentSettings)
        {
            SyncedArenaLevel = TournamentArenaLevel;
        }
        else
        {
            SyncedArenaLevel = level;
        }

        GameManager.Instance.CurrentMatchConfig.ArenaLevel = level;
    }

    /// <summary>
    /// Only positive costs are shown, as a negative energy value: a cost of 4 shows -4.
    /// </summary>
    public static void ShowEnergyCostEffect(Vector2 pos, PlayerSlot slot, int cost)
    {
        if (cost > 0)
        {
            ShowEnergyEffect(pos, slot, -cost);
        }
    }

    public static void ShowEnergyEffect(Vector2 pos, PlayerSlot slot, int value)
    {
        IngameUI.Instance.CreateEnergyElement(pos, slot, value);
    }

    /// <summary>
    /// An id of -1 means no master and gives null. Otherwise it scans the entities in play for a
    /// matching PhotonView id, logging and skipping null entries.
    /// </summary>
    public Entity GetEntityWithPhotonId(int id)
    {
        if (id == -1)
        {
            return null;
        }

        foreach (Entity entity in Instance.EntitiesInPlay)
        {
            if (entity == null)
            {
                Debug.LogError("Level: Removed entity still in EntitiesInPlay List!");
                continue;
            }

            if (entity.photonView.viewID == id)
            {
                return entity;
            }
        }

        return null;
    }

    public void FireOnShieldPlayed()
    {
        OnShieldPlayed();
    }
    
    /// <summary>
    /// Sets Unity's global Time.timeScale, which affects every scaled timer and not only this
    /// level; 1 is normal speed.
    /// </summary>
    public void SetPlaybackSpeed(float newSpeed)
    {
        Time.timeScale = newSpeed;
    }

    /// <summary>
    /// Leaves through GameManager, then cleans up and returns to the main menu, in that order.
    /// </summary>
    public void LeaveMatch()
    {
        GameManager.Instance.LeaveMatch();
        GameManager.Instance.AfterMatchCleanup();
        GameManager.Instance.GoToMainMenu();
    }
}
