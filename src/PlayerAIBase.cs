/*
 * Shared base for computer-controlled players: it holds the controlled player, its deck and card
 * levels, and turns game events into calls to abstract hooks that subclasses implement. Setup must
 * run first, because it stores ControlledPlayer, which most properties and the enemy lookup depend
 * on, and it subscribes to level, player and map-area events. SetupWithData then fills OwnDeck and
 * CardLevels from bot data, copies them into the match config and ends by calling SetupDeck, which
 * creates the hand that CardsInHand and PlayCard read. Repeated ProgressUpdate calls lead to a
 * periodic UpdateAIBehaviour, and each abstract event hook is called only while Enabled is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class PlayerAIBase
{

    const int FRAMES_BETWEEN_UPDATES = 10;
    float FramesSinceLastUpdate = 0;
    protected int cardsPlayed = 0;
    /// <summary>
    /// Stays null until ArenaLevel is first read. Because it is public, a value set before that
    /// read is used instead of the global arena level.
    /// </summary>
    public int? _arenaLevel = null;
    public int ArenaLevel
    {
        get
        { 
            if (_arenaLevel == null)
            {
                _arenaLevel = GlobalAppData.instance.getArenaLevel();
            }
            return (int)_arenaLevel;
        }
    }
    bool? _cachedHasUnitInDeck = null;
    /// <summary>
    /// Computed once from OwnDeck, which must already be set, and then cached, so later changes to
    /// OwnDeck do not change the result. Each card is probed at level 1, and the loop stops at the
    /// first card whose UnitStatus is DropSpell.
    /// </summary>
    public bool HasDropUnitInDeck
    {
        get
        {
            if (_cachedHasUnitInDeck == null)
            {
                bool hasDropUnitInDeck = false;
                foreach (string entityId in OwnDeck)
                {
                    UnitInformation unitInformation = new UnitInformation(entityId, 1);
                    if (unitInformation.UnitStatus == UnitStatus.DropSpell)
                    {
                        hasDropUnitInDeck = true;
                        break;
                    }
                }
                _cachedHasUnitInDeck = hasDropUnitInDeck;
            }
            return (bool)_cachedHasUnitInDeck;
        }
    }

    protected PlayerDeckHandler DeckHandler;
    public bool Enabled = false;
    protected float timeLastUnitSpawned = -1;

    public abstract void UpdateAIBehaviour();

    protected Player ControlledPlayer { get; private set; }
    public PlayerSlot ControlledPlayerSlot { get { return ControlledPlayer.Slot; } }

    /// <summary>
    /// Resolved on every read by indexing the level's player array with the enemy slot's numeric
    /// value. It needs ControlledPlayer to be set and that slot to be present in
    /// Level.Instance.Players.
    /// </summary>
    protected Player EnemyPlayer { get { return Level.Instance.Players[(int)Player.GetEnemySlotForSlot(ControlledPlayer.Slot)]; } }


    public float CurrentEnergyAmount { get { return ControlledPlayer.CurrentEnergyPoints; } }

    public int OwnUnitsInPlay { get { return ControlledPlayer.OwnedEntities.Count; } }
    public int EnemyUnitsInPlay { get { return EnemyPlayer.OwnedEntities.Count; } }


    /// <summary>
    /// Builds a fresh list on each read. It returns null rather than an empty list when the player
    /// owns no entities, but it returns an empty list when every owned entity is a base or a spell.
    /// </summary>
    public List<UnitInformation> OwnUnits
    {
        get
        {
            if (OwnUnitsInPlay > 0)
            {
                List<UnitInformation> ownUnits = new List<UnitInformation>();
                foreach (Entity ownedEntity in ControlledPlayer.OwnedEntities)
                {
                    if (ownedEntity.Model.EntityConfig.EntityType != EntityType.Base && ownedEntity.Model.EntityConfig.EntityType != EntityType.Spell)
                    {
                        // Hero cards take the player's level, while all other units use the level
                        // stored in their entity config.
                        if (ownedEntity.Model.EntityConfig.CardType == CardType.Hero)
                        {
                            UnitInformation unitInfo = new UnitInformation(ownedEntity.EntityId, ControlledPlayer.PlayerLevel);
                            ownUnits.Add(unitInfo);
                        }
                        else {
                            UnitInformation unitInfo = new UnitInformation(ownedEntity.EntityId, ownedEntity.Model.EntityConfig.Level);
                            ownUnits.Add(unitInfo);
                        }
                    }
                }

                return ownUnits;
            }
            return null;
        }
    }

    /// <summary>
    /// This property and HasConquestPlatformMiddle are true when the controlled player's neutral
    /// entities include one with exactly this id.
    /// </summary>
    public bool HasDominationMiddleTower
    {
        get
        {
            if (ControlledPlayer.NeutralEntities.Find(x => x.EntityId == "ud_7_04") != null)
            {
                return true;
            }
            return false;
        }
    }

    public bool HasConquestPlatformMiddle
    {
        get
        {
            if (ControlledPlayer.NeutralEntities.Find(x => x.EntityId == "ud_7_02_2") != null)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The enum names must match the "MapSide" strings read in PlayerHasSmallPlatformOnSide,
    /// because that comparison uses ToString().
    /// </summary>
    enum PlatformSide
    {
        Left,
        Right
    }

    public bool HasConquestPlatformLeft
    {
        get
        {
            return PlayerHasSmallPlatformOnSide(ControlledPlayer, PlatformSide.Left);
        }
    }

    public bool HasConquestPlatformRight
    {
        get
        {
            return PlayerHasSmallPlatformOnSide(ControlledPlayer, PlatformSide.Right);
        }
    }

    /// <summary>
    /// Builds new BaseBuildingInformation objects on every read, so each access rebuilds the whole
    /// list.
    /// </summary>
    public List<BaseBuildingInformation> OwnBaseBuildings
    {
        get
        {
            return GetBaseBuildingsInfoOfPlayer(ControlledPlayer);
        }
    }

    public List<BaseBuildingInformation> EnemyBaseBuildings
    {
        get
        {
            return GetBaseBuildingsInfoOfPlayer(EnemyPlayer);
        }
    }

    /// <summary>
    /// Base Building that is attacked with the most damage by enemy units. Returns null if nothing is shot at.
    /// </summary>
    public BaseBuildingInformation MostTargetedBaseBuilding
    {
        get
        {
            // OwnBaseBuildings is rebuilt on each access, so the list counted here and the list
            // searched below are two separate builds.
            if (OwnBaseBuildings.Count > 0)
            {
                BaseBuildingInformation highestInfo = OwnBaseBuildings.GetElementWithHighestValue((x) => x.EnemyUnitsTargettingThisBaseBuilding.Count);
                // When no building is targeted, a building with zero attackers still comes out
                // highest, so this check turns that case into null.
                if (highestInfo.EnemyUnitsTargettingThisBaseBuilding.Count > 0)
                {
                    return highestInfo;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Card ids of the deck, filled by SetupWithData. When a special unit is present, it is the
    /// last entry.
    /// </summary>
    public List<string> OwnDeck { get; set; }
    /// <summary>
    /// Maps each deck card id to its level. CardsInHand looks up every hand card here, so a card
    /// missing from this dictionary makes that read throw KeyNotFoundException.
    /// </summary>
    protected Dictionary<string, int> CardLevels { get; set; }
    protected Dictionary<string, UnitStatus> CardUnitStatus { get; set; }

    public UnitInformation HeroUnitInformationForCurrentState
    {
        get
        {
            // Uses the hero unit for the hero mechanic's current stage, at the player's level.
            return new UnitInformation(ControlledPlayer.HeroMechanic.HeroUnitForCurrentStage, ControlledPlayer.PlayerLevel);
        }
    }

    public List<UnitInformation> CardsInHand
    {
        get
        {
            List<UnitInformation> cardsInHand = new List<UnitInformation>();
            foreach (string id in DeckHandler.PlayerHand)
            {
                UnitInformation cardInfo = new UnitInformation(id, CardLevels[id]);
                cardsInHand.Add(cardInfo);
            }

            return cardsInHand;
        }
    }

    public UnitInformation NextCard
    {
        get
        {
            // The previewed card is built at the player's level, not at its level from CardLevels.
            UnitInformation cardInfo = new UnitInformation(DeckHandler.PreviewedCard, ControlledPlayer.PlayerLevel);
            return cardInfo;
        }
    }

    #region Setup
    /// <summary>
    /// Must run before anything reads ControlledPlayer or EnemyPlayer. The last subscription
    /// already resolves EnemyPlayer, so the level's player list must hold the enemy slot at this
    /// point. Enabled becomes true only after all subscriptions are made.
    /// </summary>
    public virtual void Setup(Player controlledPlayer)
    {
        ControlledPlayer = controlledPlayer;
        Level.Instance.OnSyncedPlayerSpawnedUnit += HandleEnemyPlayerSpawnedUnit;
        Level.Instance.OnGameStateChanged += HandleLevelStateChange;
        Level.Instance.OnGameTimeChanged += HandleGameTimeChanged_internal;
        ControlledPlayer.OnNeutralBuildingClaimed += HandlePlayerGainedBaseBuilding;
        ControlledPlayer.OnBaseEntityAdded += HandlePlayerGainedBaseBuilding;
        MapAreaHandler.Instance.OnEntityEnteredArea += HandleEntityEnteredArea;
        EnemyPlayer.OnEntityChangedAggroTarget += HandleEnemyEntityChangedAggroTarget;

        Enabled = true;
    }

    /// <summary>
    /// Subscribed to both the neutral-claim and the base-added events, so every building the player
    /// gains reports its attacks, damage and destruction to the tower handlers.
    /// HandleBaseBuildingDestroyed removes these three subscriptions again.
    /// </summary>
    void HandlePlayerGainedBaseBuilding(PlayerSlot slot, Entity gainedBuilding)
    {
        gainedBuilding.Model.OnStartAttacking += HandleTowerStartsShooting;
        gainedBuilding.Model.OnEntityDamaged += HandleTowerDamaged;
        gainedBuilding.Model.OnDestroyed += HandleBaseBuildingDestroyed;
    }

    /// <summary>
    /// We get a deck in the config that has a certain size for the hand size we need. Parameter handSize overwrite this. Used for special player like opponent in tutorial
    /// </summary>
    public virtual void SetupDeck(int handSize)
    {
        DeckHandler = new PlayerDeckHandler();
        // OwnDeck must be filled before this call. The whole deck and its count are passed along
        // with the requested hand size.
        DeckHandler.Setup(OwnDeck, OwnDeck.Count, handSize);
    }

    protected virtual void SetupWithData(string dataID)
    {
        // Throws KeyNotFoundException when no bot data exists for dataID.
        multiplayerBotData botData = GlobalAppData.instance.allBotDataDictionary[dataID];

        SetupWithData(botData);

    }

    protected virtual void SetupWithData(multiplayerBotData data)
    {
        // Writes to ControlledPlayer, so Setup must have run before this.
        ControlledPlayer.HeroId = data.commander;
        GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name = data.enemyName;
        GameManager.Instance.CurrentMatchConfig.EnemyInfo.CommanderId = data.commander;
        GameManager.Instance.CurrentMatchConfig.EnemyInfo.SpecialUnitId = data.specialUnit;
        ControlledPlayer.PlayerLevel = data.enemyLevel;
        GameManager.Instance.CurrentMatchConfig.EnemyInfo.Level = data.enemyLevel;

        // In tournament matches the player's level is replaced, while EnemyInfo.Level keeps the
        // level from the bot data.
        if(GameManager.Instance.CurrentMatchConfig.UseTournamentSettings)
        {
            ControlledPlayer.PlayerLevel = GlobalAppData.instance.globalVariableDictionary.GetTournamentPlayerLevel();
        }

        // Applies data.enemyEnergyMultiplier as a permanent multiplicative factor on the player's
        // energy generation speed for the rest of the match.
        StatModDefinition statMod = new StatModDefinition()
        {
            StatName = "EnergyGenerationSpeed",
            Value = data.enemyEnergyMultiplier,
            Type = StatModType.Permanent,
            InfluenceType = StatModInfluenceType.Multiplicative,
            InfluenceTarget = InfluenceTarget.Player,
            Duration = 0
        };
        ControlledPlayer.AddStatMod(statMod, ControlledPlayer.GetPlayerOriginDef());

        // unitData is a colon-separated list of card ids. The special unit, if any, is appended,
        // so it ends up last.
        OwnDeck = new List<string>(data.unitData.Split(':'));
        if(data.specialUnit != null && data.specialUnit != string.Empty)
        {
            OwnDeck.Add(data.specialUnit);
        }
        //Fill CardLevel Dictionary
        CardLevels = new Dictionary<string, int>();
        string[] levelStrings = data.unitLevel.Split(':');
        // Levels are paired with deck cards by position: unitData "a:b" with unitLevel "3:5" gives
        // a level 3 and b level 5. int.Parse throws on a non-numeric entry, and Add throws on a
        // repeated card id.
        for (int i = 0; i < levelStrings.Length; i++)
        {
            int level = int.Parse(levelStrings[i]);
            CardLevels.Add(OwnDeck[i], level);
        }
        // The special unit takes data.specialUnitLevel, not an entry from unitLevel.
        if(data.specialUnit != null && data.specialUnit != string.Empty)
        {
            CardLevels.Add(OwnDeck[OwnDeck.Count - 1], data.specialUnitLevel);
        }


        // EnemyInfo receives copies of the deck and of each card's level in deck order, with skin
        // 0 for every card.
        GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck = new List<string>();
        OwnDeck.ForEach(x => GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck.Add(x));

        GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardLevels = new List<int>();
        GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardSkins = new List<int>();

        OwnDeck.ForEach(x =>
        {
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardLevels.Add(CardLevels[x]);
            GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardSkins.Add(0);
        }
        );

        // Runs last because the deck handler is built from the OwnDeck filled above.
        SetupDeck(data.enemyHandSize);

    }

    void HandleLevelStateChange(MatchState newState)
    {
        // Only the Over state triggers CleanUp.
        if (newState == MatchState.Over)
            CleanUp();
    }

    void CleanUp()
    {
        // Removes the level spawn, level state and map-area subscriptions.
        Level.Instance.OnSyncedPlayerSpawnedUnit -= HandleEnemyPlayerSpawnedUnit;
        Level.Instance.OnGameStateChanged -= HandleLevelStateChange;
        MapAreaHandler.Instance.OnEntityEnteredArea -= HandleEntityEnteredArea;
    }

    void HandleBaseBuildingDestroyed(Entity tower)
    {
        tower.Model.OnStartAttacking -= HandleTowerStartsShooting;
        tower.Model.OnEntityDamaged -= HandleTowerDamaged;
        tower.Model.OnDestroyed -= HandleBaseBuildingDestroyed;
    }
    #endregion
    public void ProgressUpdate()
    {
        // Counts calls. On every tenth call the counter resets to 0 and UpdateAIBehaviour runs, so
        // over calls 1 to 20 it runs on the 10th and the 20th.
        FramesSinceLastUpdate = FramesSinceLastUpdate + 1;
        if (FramesSinceLastUpdate >= FRAMES_BETWEEN_UPDATES)
        {
            FramesSinceLastUpdate = 0;
            UpdateAIBehaviour();
        }
    }

    protected float timeSinceLastUnitSpawned()
    {
        // Before any card is played, timeLastUnitSpawned is -1, so this returns the time since
        // level load plus one second.
        return Time.timeSinceLevelLoad - timeLastUnitSpawned;
    }

    protected virtual Entity PlayCard(UnitInformation unitInfo, Vector2 pos)
    {
        timeLastUnitSpawned = Time.timeSinceLevelLoad;
        Debug.Log("Played Card: " + unitInfo.UniqueID + " Cost: " + unitInfo.TotalCost + " ControlledPlayer.CurrentEnergyPoints: " + ControlledPlayer.CurrentEnergyPoints);
        // The hand and energy checks below only log warnings; the unit is spawned either way.
        if (!DeckHandler.PlayerHand.Contains(unitInfo.UniqueID))
        {
            Debug.LogWarning("PlayerAIBase: AI is trying to play a card that is not in its hand: " + unitInfo.UniqueID);
        }

        if (ControlledPlayer.CurrentEnergyPoints < unitInfo.TotalCost)
        {
            Debug.LogWarning("PlayerAIBase: AI is trying to play a card without having enough energy: " + unitInfo.UniqueID);
        }
        // The spawn level comes from Level for this config and slot, not from CardLevels.
        int level = Level.Instance.GetUnitLevelForEntity(unitInfo.EntityConfig, ControlledPlayer.Slot);

        Entity newUnit = Level.Instance.AddEntitiesForPlayerAtPos(unitInfo.UniqueID,
                                                 ControlledPlayerSlot,
                                                 pos,
                                                 level,
                                                 false, -1, -1, true);

        // Hero units skip the deck handler and the card-used hook, so they neither cycle the hand
        // nor notify subclasses, but they still count in cardsPlayed.
        if (!ControlledPlayer.HeroMechanic.StringEqualsAnyHeroUnitId(unitInfo.UniqueID))
        {
            DeckHandler.HandleCardPlayed(unitInfo.UniqueID);
            HandlePlayerUsedCard_internal(ControlledPlayer, unitInfo);
        }

        cardsPlayed++;
        return newUnit;
    }

    void HandleEnemyPlayerSpawnedUnit(PlayerSlot slot, string cardId, int level)
    {
        // Reacts only to units spawned by the enemy slot, and builds their info at the level the
        // event reports.
        if (slot == EnemyPlayer.Slot)
        {
            UnitInformation unitInfo = new UnitInformation(cardId, level);
            // PlayerAIBase is not a MonoBehaviour, so the delay runs as a coroutine on the Level
            // instance. Enabled is checked only after the wait, inside
            // HandlePlayerUsedCard_internal.
            Level.Instance.StartCoroutine(Co_WaitBeforeReacting(() =>
            {
                HandlePlayerUsedCard_internal(EnemyPlayer, unitInfo);
            }));


        }
    }

    IEnumerator Co_WaitBeforeReacting(Action afterWaitCallback)
    {
        //Needed. or AI often jumps at the same time on the same card they play a cade.
        float waitTime = UnityEngine.Random.Range(0.5f, 1.5f);
        // Waits a random time between 0.5 and 1.5 seconds before the callback runs.
        yield return new WaitForSeconds(waitTime);


        afterWaitCallback();
    }

    #region Event handling 

    /// <summary>
    /// Single gate for card-use notifications from both sides: PlayCard calls it for the controlled
    /// player, and the delayed coroutine calls it for the enemy.
    /// </summary>
    void HandlePlayerUsedCard_internal(Player player, UnitInformation unitInfo)
    {
        if (Enabled)
        {
            HandlePlayerUsedCard(player, unitInfo);
        }
    }
    protected abstract void HandlePlayerUsedCard(Player player, UnitInformation unitInfo);

    void HandleTowerStartsShooting(Entity towerShooting)
    {
        BaseBuildingInformation baseInfo = new BaseBuildingInformation(towerShooting, EnemyPlayer);
        if (!Enabled)
        {
            return;
        }
        HandleOwnBaseBuildingStartsShooting(baseInfo);
    }
    protected abstract void HandleOwnBaseBuildingStartsShooting(BaseBuildingInformation baseBuildingInfo);

    void HandleTowerDamaged(Entity tower, float damageVal, bool selfDamage)
    {
        BaseBuildingInformation baseInfo = new BaseBuildingInformation(tower, EnemyPlayer);
        if (!Enabled)
        {
            return;
        }
        HandleOwnBaseBuildingDamaged(baseInfo);
    }
    protected abstract void HandleOwnBaseBuildingDamaged(BaseBuildingInformation baseBuildingInfo);

    void HandleEnemyEntityChangedAggroTarget(Entity entity, Entity newTargetEntity)
    {
        // The hook fires only when an enemy unit's new aggro target is one of the controlled
        // player's own base entities.
        if (ControlledPlayer.BaseEntitites.Contains(newTargetEntity))
        {
            BaseBuildingInformation baseInfo = new BaseBuildingInformation(newTargetEntity, EnemyPlayer);
            if (!Enabled)
            {
                return;
            }
            HandleOwnBaseBuildingIsAggroedByUnit(baseInfo);
        }
    }
    protected abstract void HandleOwnBaseBuildingIsAggroedByUnit(BaseBuildingInformation baseInfo);

    /// <summary>
    /// No owner filter is applied here, so subclasses receive every entity that MapAreaHandler
    /// reports.
    /// </summary>
    void HandleEntityEnteredArea(Entity entity, AreaPosition pos)
    {
        UnitInformation newUnitInfo = new UnitInformation(entity);
        if (!Enabled)
        {
            return;
        }
        HandleUnitEnteredAreaAtPos(newUnitInfo, pos);
    }
    protected abstract void HandleUnitEnteredAreaAtPos(UnitInformation newUnitInfo, AreaPosition pos);


    void HandleGameTimeChanged_internal(float newGameTime)
    {
        if (!Enabled)
        {
            return;
        }
        HandleGameTimeChanged(newGameTime);
    }

    protected abstract void HandleGameTimeChanged(float newGameTime);

    #endregion

    #region Unit Helpers
    /// <summary>
    /// Keeps only the area's entities whose model belongs to slot; GetUnitsOnArea below keeps all
    /// of them.
    /// </summary>
    protected UnitGroupInformation GetUnitsOnAreaForPlayer(AreaPosition pos, PlayerSlot slot)
    {
        List<Entity> unitsInArea = MapAreaHandler.Instance.GetEntitiesInAreaPos(pos);
        List<Entity> unitsOfPlayerInArea = unitsInArea.FindAll(x => x.Model.PlayerSlotBelongingTo == slot);
        return new UnitGroupInformation(unitsOfPlayerInArea);
    }

    protected UnitGroupInformation GetUnitsOnArea(AreaPosition pos)
    {
        List<Entity> unitsInArea = MapAreaHandler.Instance.GetEntitiesInAreaPos(pos);
        return new UnitGroupInformation(unitsInArea);
    }

    /// <summary>
    /// Keeps hand cards of the given status that are affordable right now, and a card costing
    /// exactly the current energy counts. With 4 energy and cards costing 3, 4 and 5, only the
    /// first two pass.
    /// </summary>
    protected List<UnitInformation> GetPlayableCardUnitInfosOfType(UnitStatus type)
    {
        List<UnitInformation> offensiveUnitInfos = new List<UnitInformation>();
        foreach (UnitInformation info in CardsInHand)
        {
            if (info.TotalCost > ControlledPlayer.CurrentEnergyPoints)
                continue;

            if (info.UnitStatus == type)
            {
                offensiveUnitInfos.Add(info);
            }
        }
        return offensiveUnitInfos;
    }

    /// <summary>
    /// Builds a fresh list from the player's current base entities on every call.
    /// </summary>
    private List<BaseBuildingInformation> GetBaseBuildingsInfoOfPlayer(Player player)
    {
        List<BaseBuildingInformation> baseBuildingInfos = new List<BaseBuildingInformation>();
        foreach (Entity entity in player.BaseEntitites)
        {
            BaseBuildingInformation info = new BaseBuildingInformation(entity, EnemyPlayer);
            baseBuildingInfos.Add(info);
        }

        return baseBuildingInfos;
    }

    /// <summary>
    /// Checks each neutral entity with this id and returns true at the first one whose GenericData
    /// "MapSide" string equals the enum name, "Left" or "Right". Entities without that value never
    /// match.
    /// </summary>
    private bool PlayerHasSmallPlatformOnSide(Player player, PlatformSide side)
    {
        bool hasPlatformOnSide = false;
        List<Entity> smallPlatforms = player.NeutralEntities.FindAll(x => x.EntityId == "ud_7_02_1");
        foreach (Entity platform in smallPlatforms)
        {
            string mapSide = platform.Model.GenericData.GetString("MapSide");
            if (!string.IsNullOrEmpty(mapSide) && mapSide == side.ToString())
            {
                hasPlatformOnSide = true;
                break;
            }
        }
        return hasPlatformOnSide;
    }


    #endregion
    /// <summary>
    /// Spawns a uniformly chosen unit from the list below at a random position and level 1. It
    /// calls Level directly instead of PlayCard, so energy, hand, spawn time and cardsPlayed stay
    /// unchanged.
    /// </summary>
    public void SpawnRandomUnit()
    {
        List<string> randomIDs = new List<string>();

        DeckHandler.PlayerDeck.ForEach(x => randomIDs.Add(x));
        randomIDs = new List<string>() {
            "ud_0_03",  // Commander Thomas
            "ud_0_04",  // Guardian Sven
            "ud_0_05",  // Haven Gilda
            "ud_0_06",  // Malice Torgos
            "ud_0_07",  // Sacred Guardian
            "ud_0_08",  // Sol’o’man Loboc
            "ud_0_09",  // Vengeful Heroine
            "ud_0_10",  // Vengeful Hero

            "ud_1_01",  // Apoth
            "ud_1_02",  // Assassin Squirrel
            "ud_1_03",  // Banshee
            "ud_1_04",  // Bloodthirsty Bone Dragon
            "ud_1_05",  // Burning Torch
            "ud_1_06",  // Crazy Sniper Korg
            "ud_1_07",  // Demonic Incubus 
            "ud_1_08",  // Destructive Archer 
            "ud_1_09",  // Dire Wolf
            "ud_1_10",  // Festive Pirate  
            "ud_1_11",  // Feurja Depasse 
            "ud_1_12",  // Fifi Rainstorm 
            "ud_1_13",  // Flaming Golem  
            "ud_1_14",  // Horny Unicorn 
            "ud_1_15",  // Hyper Mushroom
            "ud_1_16",  // Iman the Assassin 
            "ud_1_17",  // The Kraken 
            "ud_1_18",  // Mana Panda 
            "ud_1_19",  // Matthias 
            "ud_1_20",  // Mayor Timone 
            "ud_1_21",  // Monkey Knight
            "ud_1_22",  // Muscle Tremor 
            "ud_1_23",  // Quack Quest 
            "ud_1_24",  // Red Baron 
            "ud_1_25",  // Scab King  
            "ud_1_26",  // Slayer 

            "ud_2_01",  // Astrid 
            "ud_2_02",  // Cat Wizard 
            "ud_2_03",  // Gorn Leader 
            "ud_2_04",  // Impsie 
            "ud_2_05",  // Lu’Derr 

            "ud_3_01",  // Cupcake Bomb 
            "ud_3_02",  // Deadly Mosquito Charge 
            "ud_3_03",  // Energy Steal
            "ud_3_04",  // Fairy’s Wrath 
            "ud_3_05",  // Fireball  
            "ud_3_06",  // Iceball        
            "ud_3_07",  // Instant Flock 
            "ud_3_08",  // Living Dead 
            "ud_3_09",  // Meteor Rain  
            "ud_3_10",  // Molotov Bomb 
            "ud_3_11",  // Mother of Frogs
            "ud_3_12",  // Summon Big Beast 
            "ud_3_13",  // Wall of Spikes

            "ud_4_01_1",
            "ud_4_01_2",
            "ud_4_01",  // Arena Cannon 

            "ud_4_02_1",
            "ud_4_02_2",
            "ud_4_02",  // Soundwave Artillery

            "ud_4_03_1",
            "ud_4_03_2",
            "ud_4_03",  // War Tank 

            "ud_4_04_1",
            "ud_4_04_2",
            "ud_4_04",  // Hunter Tower 

            "ud_4_05_1",
            "ud_4_05_2",
            "ud_4_05",  // Initiator Tower

            "ud_4_06_1",
            "ud_4_06_2",
            "ud_4_06",  // Necromancian Tower 

            "ud_4_07_1",
            "ud_4_07_2",
            "ud_4_07",  // Ice Wall

            "ud_4_08_1",
            "ud_4_08_2",
            "ud_4_08",  // Sabertooth Totem 

            "ud_5_01",  // Barkevich 
            "ud_5_02",  // Big Birdie 
            "ud_5_03",  // Blubber Bear 
            "ud_5_04",  // Brutus 
            "ud_5_05",  // Buzzers 
            "ud_5_06",  // Captain Gawkens 
            "ud_5_07",  // Clever Barrel 
            "ud_5_08",  // Commander Uhmsi            
            "ud_5_09",  // Cow Lord
            "ud_5_10",  // Doom Wagon 
            "ud_5_11",  // Fidgetus 
            "ud_5_12",  // Firestarter 
            "ud_5_13",  // Hanging Bob 
            "ud_5_14",  // High Nine 


        };

        // The int overload of Random.Range excludes its upper bound, so every index from 0 to
        // Count - 1 can be picked.
        int cardIndex = UnityEngine.Random.Range(0, randomIDs.Count);
        string placedCardID = randomIDs[cardIndex];

        Vector3 spawnPos = CreateRandomSpawnPos();
        Level.Instance.AddEntitiesForPlayerAtPos(placedCardID, ControlledPlayerSlot, spawnPos, 1);
    }

        /// <summary>
        /// x falls between -6 and 6 and y between 2 and 13, with lim_z used as the upper bound for
        /// y. z is fixed at 0.1.
        /// </summary>
        protected Vector3 CreateRandomSpawnPos()
        {
            float lim_x = 6f;
            float lim_y = 2f;
            float lim_z = 13f;
            Vector3 spawnPos = Vector3.zero;
            spawnPos.x = UnityEngine.Random.Range(-lim_x, lim_x);
            spawnPos.y = UnityEngine.Random.Range(lim_y, lim_z);
            spawnPos.z = 0.1f;
            return spawnPos;
        }
}
