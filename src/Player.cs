/*
 * Tracks one side's state in a match: energy that refills each frame through a stat-mod system,
 * hero charge and hero-unit presence, owned units and buildings, and battle points. It re-raises
 * events from the entities it owns through its public Action fields. Setup must run first, because
 * it creates the StatModSystem, the entity lists and the hero mechanic that the other members
 * read. After that, UpdatePlayer is called each frame to add energy, tick stat mods and drive the
 * AI. AddEntity hooks an entity's model events and RemoveEntity or the building handlers unhook
 * them, while Destroy releases the hero mechanic and the Level overtime subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Messaging;
using GameSparks.Core;
using MisaLio;
using MisaLio.Base;
using UnityEngine;
public class Player
{
    /// <summary>
    /// Each event starts as an empty lambda, so the class invokes events directly with no null
    /// check; a subscriber that assigns with = instead of += replaces every other listener.
    /// </summary>
    public Action<float> OnEnergyPointsChanged = (float newValue) =>
    {
    };

    public Action<float> OnEnergyFilledUp = (float fillUpVal) =>
    {
    };

    public Action<Player> OnOwnUnitDied = (Player player) =>
    {
    };

    public Action<Entity, float, bool> OnUnitDamaged = (Entity damgedEntity, float damageAmount, bool selfDamage) =>
    {
    };

    public Action<PlayerSlot> OnBaseDestroyed = (PlayerSlot slot) =>
    {
    };

    public Action<float> OnHeroEnergyChanged = (float newValue) =>
    {
    };

    public Action<float> OnMaxEnergyChanged = (float newValue) =>
    {
    };

    public Action<PlayerSlot, float> OnBaseTowerDestroyed = (PlayerSlot slot, float newValue) =>
    {
    };

    public Action<PlayerSlot, Entity> OnNeutralBuildingClaimed = (PlayerSlot slot, Entity entity) =>
    {
    };

    public Action<Entity> OnNeutralBuildingLost = (Entity entity) =>
    {
    };

    public Action<OriginDefinition> OnGainedEnergyFromStatMod = (OriginDefinition origin) =>
    {
    };

    public Action<int> OnBattlePointsAmountChanged = (int newValue) =>
    {
    };

    public Action<Entity, Entity, float, WeaponConfig> OnAttackDamageDealt = (Entity entityShooting, Entity targetEntity, float damageDealt, WeaponConfig dmgConf) =>
    {
    };

    public Action<Entity, float> OnUnitDealingDeathDamage = (Entity entityDealingDmg, float damageDealt) =>
    {
    };

    public Action<PlayerSlot, Entity> OnBaseEntityAdded = (PlayerSlot slot, Entity entity) =>
    {
    };

    public Action<Entity, Entity> OnEntityChangedAggroTarget = (Entity entity, Entity newTarget) =>
    {
    };

    public Action OnHeroEnergyFilledUp = () =>
    {
    };

    public Action OnPlayedHeroUnit = () =>
    {
    };

    public Action OnEntitySpawnedByUnit = () =>
    {
    };

    public Action<int> OnUnitReceivedSpellDamage = (int spellDamageAmount) =>
    {
    };

    public Action<List<float>> OnEntityHitMultipleEntities = (List<float> damagesInfo) =>
    {
    };

    public Action<EntityConfig> OnLastPlayedEntityChanged = (EntityConfig lastPlayedEntityConfig) =>
    {
    };

    private const string LOG_TAG = "Player";

    /// <summary>
    /// Read from the StatModSystem, which Setup creates, so reading this before Setup fails; the
    /// value combines the additive base mod added in Setup with any multiplicative mods added
    /// later.
    /// </summary>
    private float EnergyGenerationSpeed {
        get {
            return StatModSystem.GetStatValue("EnergyGenerationSpeed");
        }
    }

    /// <summary>
    /// Overwritten from the config in Setup and copied into each new definition built by
    /// GetBaseEnergyGenSpeedStatMod.
    /// </summary>
    private float energyGenSpeedBase = 0.5f;

    public float MaxEnergyPoints {
        get {
            return StatModSystem.GetStatValue("MaxEnergyPoints");
        }
    }

    /// <summary>
    /// Setup does not reset this start value, and it is capped by MaxEnergyPoints only when it
    /// changes through AdjustEnergyPoints.
    /// </summary>
    public float CurrentEnergyPoints = 6.5f;

    /// <summary>
    /// The base stat is scaled by the hero mechanic's multiplier raised to (PlayerLevel - 1), so
    /// level 1 gets a factor of 1; with a multiplier of 1.1, level 3 gives 1.1^2 = 1.21 times the
    /// stat.
    /// </summary>
    public float HeroEnergieGenerationSpeed {
        get {
            return StatModSystem.GetStatValue("HeroEnergyGenerationSpeed") * Mathf.Pow(HeroMechanic.HeroPercentageLevelMultiplikator, (float)(PlayerLevel - 1));
        }
    }

    /// <summary>
    /// A hero can be played once the first charge threshold is reached and neither a real nor a
    /// ghost hero is on the field.
    /// </summary>
    public bool CanPlayHeroUnit {
        get {
            return HeroUnitStage > 0 && !(HasHeroUnitOnField || HasGhostHeroOnField);
        }
    }

    /// <summary>
    /// Scans the thresholds from the highest down and returns the 1-based index of the highest one
    /// reached, comparing HeroEnergy (0 to 100) divided by 100; with thresholds [0.5, 1.0] and
    /// HeroEnergy 75, index 1 fails (0.75 &lt; 1.0) and index 0 passes, giving stage 1, while
    /// anything below 50 gives 0.
    /// </summary>
    public int HeroUnitStage {
        get {
            for (int i = HeroMechanic.HeroChargeThresholds.Count - 1; i >= 0; i--) {
                if (HeroEnergy / 100f >= HeroMechanic.HeroChargeThresholds[i]) {
                    return i + 1;
                }
            }
            return 0;
        }
    }

    public PlayerSlot Slot;

    public PlayerType Type;

    public int PlayerLevel;

    /// <summary>
    /// Created in Setup only when null, so entities added before Setup are kept.
    /// </summary>
    public List<Entity> OwnedEntities;

    public string UserName;

    private StatModSystem StatModSystem;

    /// <summary>
    /// Builds a new filtered list on every read, keeping only entities whose config type is Unit.
    /// </summary>
    public List<Entity> PlayedEntities {
        get {
            return ListHelper.FilterList(OwnedEntities, (Entity entity) => entity.Model.EntityConfig.EntityType == EntityType.Unit);
        }
    }

    public int BattlePointsCount;

    public float HeroEnergy;

    /// <summary>
    /// Latch used by SetHeroEnergy so that OnHeroEnergyFilledUp fires once each time the charge
    /// reaches 100, not on every later update.
    /// </summary>
    public bool HeroEnergyFull;

    public float MaxHeroEnergy;

    public string HeroId;

    public IHeroMechanic HeroMechanic;

    public bool HasHeroUnitOnField;

    public bool HasGhostHeroOnField;

    public PlayerAIBase AI;

    public bool BaseDestroyed;

    public int DestroyedBaseTowersCnt;

    public List<DropZoneDefinition> DropZoneDefs;

    public bool InGame;

    public int OwnedNeutralBuildingsCnt;

    public List<Entity> NeutralEntities;

    /// <summary>
    /// Holds the main base, the towers and ud_7_01 buildings; ud_7_02_x and ud_7_04 buildings go
    /// only into NeutralEntities.
    /// </summary>
    public List<Entity> BaseEntitites;

    public bool UnlimitedEnergy;

    /// <summary>
    /// Returns null once HandleBaseDestroyed has removed the main base from the list.
    /// </summary>
    public Entity MainBase {
        get {
            return BaseEntitites.Find((Entity x) => x.EntityId == "ud_0_01");
        }
    }

    public List<Entity> TowerEntities {
        get {
            List<Entity> list = new List<Entity>();
            foreach (Entity current in BaseEntitites) {
                if (current.EntityId == "ud_0_02") {
                    list.Add(current);
                }
            }
            return list;
        }
    }

    public int NextCardCostModifier;

    public EntityConfig LastEntityPlayedInfo {
        get;
        private set;
    }

    /// <summary>
    /// Order matters here: the StatModSystem must exist before any mod is added, and SetupHero runs
    /// last so the hero mechanic is set up on a fully initialised player. The overtime handler is
    /// subscribed on every call and is removed only in Destroy.
    /// </summary>
    public void Setup(PlayerConfig config, int playerLevel, string overrideHeroId = "")
    {
        PlayerLevel = playerLevel;
        energyGenSpeedBase = config.EnergyGenSpeedBase;
        MaxHeroEnergy = config.MaxHeroEnergy;
        Slot = config.Slot;
        Type = config.Type;
        DestroyedBaseTowersCnt = 0;
        DropZoneDefs = config.DropZones;
        OwnedNeutralBuildingsCnt = 0;
        InGame = true;
        BaseEntitites = new List<Entity>();
        NeutralEntities = new List<Entity>();
        Level.Instance.OnOvertimeBegan += HandleOvertimeBegan;
        if (OwnedEntities == null) {
            OwnedEntities = new List<Entity>();
        }
        // A new StatModSystem replaces any earlier one along with its mods, and the base energy
        // speed and max energy mods are always the first two added.
        StatModSystem = new StatModSystem();
        StatModDefinition baseEnergyGenSpeedStatMod = GetBaseEnergyGenSpeedStatMod();
        StatModSystem.AddStatMod(baseEnergyGenSpeedStatMod, GetPlayerOriginDef());
        StatModDefinition baseMaxEnergyStatMod = GetBaseMaxEnergyStatMod(config.MaxEnergyPoints);
        StatModSystem.AddStatMod(baseMaxEnergyStatMod, GetPlayerOriginDef());
        StatModSystem.OnStatModTicked += HandleStatModTicked;
        StatModSystem.OnStatModValueChanged += HandleStatModValueChanged;
        // AI players never set HeroId here, so SetupHero gives them the default hero unless HeroId
        // was already set.
        if (Type == PlayerType.AI) {
            AI = new EntireAI();
            AI.Setup(this);
        } else {
            // Human players take the general of the profile's current hand, unless a non-empty
            // override is passed.
            string text = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].generalID;
            if (overrideHeroId != string.Empty) {
                text = overrideHeroId;
            }
            HeroId = text;
            // In campaign matches a multiplicative energy speed mod is taken from bot data keyed
            // by MissionId; a missing key makes the dictionary indexer throw.
            if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Campaign) {
                multiplayerBotData multiplayerBotData = GlobalAppData.instance.allBotDataDictionary[GameManager.Instance.CurrentMatchConfig.MissionId];
                StatModDefinition definition = new StatModDefinition {
                    StatName = "EnergyGenerationSpeed",
                    Value = multiplayerBotData.playerEnergyMultiplier,
                    Type = StatModType.Permanent,
                    InfluenceType = StatModInfluenceType.Multiplicative,
                    InfluenceTarget = InfluenceTarget.Player,
                    Duration = 0f
                };
                StatModSystem.AddStatMod(definition, GetPlayerOriginDef());
            }
        }
        SetupHero();
    }

    private void HandleOvertimeBegan()
    {
    }

    /// <summary>
    /// Gives both a hero energy increase through the mechanic and a 1.5x energy speed mod.
    /// </summary>
    public void OneMinuteEnergyGenSpeedBoni()
    {
        HeroMechanic.IncreaseHeroEnergie();
        AddEnergyGenBonusStatMod();
    }

    private void AddEnergyGenBonusStatMod()
    {
        // Starting from the base definition keeps its stat name, permanent type and zero duration;
        // only the value and the influence type are replaced.
        StatModDefinition baseEnergyGenSpeedStatMod = GetBaseEnergyGenSpeedStatMod();
        baseEnergyGenSpeedStatMod.Value = 1.5f;
        baseEnergyGenSpeedStatMod.InfluenceType = StatModInfluenceType.Multiplicative;
        AddStatMod(baseEnergyGenSpeedStatMod, GetPlayerOriginDef());
    }

    private void HandleStatModTicked(IStatMod statMod, OriginDefinition origin)
    {
        // Only EnergyOverTime mods turn ticks into energy, and the value goes through
        // AdjustEnergyPoints, so a negative value drains energy.
        if (statMod.StatName == "EnergyOverTime") {
            AdjustEnergyPoints(statMod.Value);
            OnGainedEnergyFromStatMod(origin);
        }
    }

    private void HandleStatModValueChanged(string statName, float statValue)
    {
        if (statName == "MaxEnergyPoints") {
            OnMaxEnergyChanged(statValue);
        }
    }

    private void SetupHero()
    {
        // A null or empty id falls back to cd_0_001, which GetHeroMechanicForGeneral maps to
        // HeroMechanicUnitsReceiveDamage.
        if (HeroId == null || HeroId == string.Empty) {
            HeroId = "cd_0_001";
        }
        SetupHeroMechanic(HeroId);
    }

    public void SetupHeroMechanic(string heroID)
    {
        HeroMechanic = GetHeroMechanicForGeneral(heroID);
        HeroMechanic.Setup(this, heroID);
        // In single player with a mission set, Player2 gets the mission's enemy hero energy
        // multiplier and any other slot gets the player multiplier, applied as a multiplicative
        // mod.
        if (GameManager.IsSinglePlayer && GameManager.Instance.CurrentMatchConfig.MissionId != null && GameManager.Instance.CurrentMatchConfig.MissionId != string.Empty) {
            string missionId = GameManager.Instance.CurrentMatchConfig.MissionId;
            float num = GlobalAppData.instance.missionDataDictionary[missionId].playerHeroEnergyMultiplier;
            if (Slot == PlayerSlot.Player2) {
                num = GlobalAppData.instance.missionDataDictionary[missionId].enemyHeroEnergyMultiplier;
            }
            StatModDefinition heroEnergyGenerationSpeedWithValue = HeroMechanicBase.GetHeroEnergyGenerationSpeedWithValue(num);
            heroEnergyGenerationSpeedWithValue.InfluenceType = StatModInfluenceType.Multiplicative;
            StatModSystem.AddStatMod(heroEnergyGenerationSpeedWithValue, GetPlayerOriginDef());
        }
    }

    private IHeroMechanic GetHeroMechanicForGeneral(string generalID)
    {
        // Any id not listed here, including the empty string, gets EmpyHeroMechanic.
        switch (generalID) {
            case "cd_0_001":
                return new HeroMechanicUnitsReceiveDamage();
            case "cd_0_002":
                return new HeroMechanicRessourceCollected();
            case "cd_0_003":
                return new HeroMechanicUnitsDied();
            case "cd_0_004":
                return new HeroMechanicUnitsProduced();
            case "cd_0_005":
                return new HeroMechanicSpellDamageDone();
            case "cd_0_007":
                return new HeroMechanicDamageDone();
            case "cd_0_006":
                return new HeroMechanicCloseRangeDamageDealt();
            case "cd_0_008":
                return new HeroMechanicAreaOfEffectDmgDealt();
            default:
                return new EmpyHeroMechanic();
        }
    }

    /// <summary>
    /// Hero units are detected for ghost entities too: dropping a hero resets hero energy to 0,
    /// destroying it clears both hero flags, and the ghost flag is set instead of playing the hero.
    /// </summary>
    public void AddEntity(Entity entity, bool isCard)
    {
        bool flag = HeroMechanic.StringEqualsAnyHeroUnitId(entity.EntityId);
        if (flag) {
            entity.Model.OnEntityDropped += delegate {
                SetHeroEnergy(0f);
            };
            entity.Model.OnInstantDestroy += delegate (Entity heroEntity) {
                HasHeroUnitOnField = false;
                HasGhostHeroOnField = false;
            };
            entity.Model.OnDestroyed += HandleHeroUnitDied;
            if (!entity.Model.IsGhost) {
                OnPlayedHeroUnit();
                HasHeroUnitOnField = true;
            } else {
                HasGhostHeroOnField = true;
            }
        }
        // Ghost entities get none of the ownership bookkeeping below and are not added to
        // OwnedEntities.
        if (entity.Model.IsGhost) {
            return;
        }
        OwnedEntities.Add(entity);
        entity.Model.OnEntityDamaged += HandleUnitDamaged;
        entity.Model.OnSpellDamageDealtTo += HandleSpellDamageDealtTo;
        entity.Model.OnDestroyed += RemoveEntity;
        entity.Model.OnShooting += HandleDamageDealt;
        entity.Model.OnMeleeDamageDealt += HandleDamageDealt;
        entity.Model.OnMultipleEntitiesHit += HandleMultipleEntitiesHit;
        entity.Model.OnDeathDamageApplied += HandleUnitApplyingDeathDamage;
        entity.Model.OnAggroTargetChanged += HandleEntityChangedAggroTarget;
        // Marks structures so that placing them is not recorded as the last played card.
        bool flag2 = false;
        switch (entity.EntityId) {
            // The main base sets BaseDestroyed when it is destroyed.
            case "ud_0_01":
                entity.Model.OnDestroyed += HandleBaseDestroyed;
                BaseEntitites.Add(entity);
                OnBaseEntityAdded(Slot, entity);
                flag2 = true;
                break;
            // Towers increase DestroyedBaseTowersCnt when destroyed.
            case "ud_0_02":
                entity.Model.OnDestroyed += HandleBunkerDestroyed;
                BaseEntitites.Add(entity);
                OnBaseEntityAdded(Slot, entity);
                flag2 = true;
                break;
            // Neutral buildings stop forwarding damage to OnUnitDamaged, and only this kind is
            // also added to BaseEntitites.
            case "ud_7_01":
                OwnedNeutralBuildingsCnt++;
                BaseEntitites.Add(entity);
                NeutralEntities.Add(entity);
                OnNeutralBuildingClaimed(Slot, entity);
                entity.Model.OnDestroyed += HandleNeutralBuildingLost;
                entity.Model.OnEntityDamaged -= HandleUnitDamaged;
                flag2 = true;
                break;
            // These variants can change sides, so a side switch is watched in addition to
            // destruction.
            case "ud_7_02_1":
                OwnedNeutralBuildingsCnt++;
                OnNeutralBuildingClaimed(Slot, entity);
                NeutralEntities.Add(entity);
                entity.Model.OnDestroyed += HandleNeutralBuildingLost;
                entity.Model.OnEntityDamaged -= HandleUnitDamaged;
                entity.Model.OnSwitchPlayerSide += OnNeutralTowerSwitchPlayerSide;
                flag2 = true;
                break;
            case "ud_7_02_2":
                OwnedNeutralBuildingsCnt++;
                OnNeutralBuildingClaimed(Slot, entity);
                NeutralEntities.Add(entity);
                entity.Model.OnDestroyed += HandleNeutralBuildingLost;
                entity.Model.OnEntityDamaged -= HandleUnitDamaged;
                entity.Model.OnSwitchPlayerSide += OnNeutralTowerSwitchPlayerSide;
                flag2 = true;
                break;
            // Unlike the other neutral buildings, this one is released only through a side switch
            // and not on destruction.
            case "ud_7_04":
                OwnedNeutralBuildingsCnt++;
                OnNeutralBuildingClaimed(Slot, entity);
                NeutralEntities.Add(entity);
                entity.Model.OnEntityDamaged -= HandleUnitDamaged;
                entity.Model.OnSwitchPlayerSide += OnNeutralTowerSwitchPlayerSide;
                flag2 = true;
                break;
        }
        // Only a non-hero, non-structure card play updates LastEntityPlayedInfo, using the config
        // looked up by unique id, level and skin index.
        if (!flag && !flag2 && isCard) {
            LastEntityPlayedInfo = EntityConfig.GetConfigForUnitId(entity.Model.EntityConfig.UniqueID, entity.Model.EntityConfig.Level, entity.Model.EntityConfig.SkinIndex);
            OnLastPlayedEntityChanged(LastEntityPlayedInfo);
        }
    }

    private void HandleHeroUnitDied(Entity heroUnit)
    {
        // Clearing the flags waits until the end of the frame, so code still running in the same
        // frame sees the hero as present.
        CoroutineManager.Instance.RunCoroutine(Co_WaitBeforFreeingHeroUnit());
    }

    IEnumerator Co_WaitBeforFreeingHeroUnit()
    {
        yield return new WaitForEndOfFrame();
        HasHeroUnitOnField = false;
        HasGhostHeroOnField = false;
    }

    private void HandleMultipleEntitiesHit(List<float> damagesInfo)
    {
        OnEntityHitMultipleEntities(damagesInfo);
    }

    private void HandleUnitDamaged(Entity damagedEntity, float damageAmount, bool selfDamage)
    {
        OnUnitDamaged(damagedEntity, damageAmount, selfDamage);
    }

    private void OnNeutralTowerSwitchPlayerSide(Entity entity, PlayerSlot ignoredSlotOld, PlayerSlot newSlot)
    {
        // Acts only when the building moves to another slot: the neutral bookkeeping is undone,
        // but the entity stays in OwnedEntities with its other subscriptions.
        if (newSlot != Slot) {
            BaseEntitites.Remove(entity);
            NeutralEntities.Remove(entity);
            entity.Model.OnDestroyed -= HandleNeutralBuildingLost;
            entity.Model.OnSwitchPlayerSide -= OnNeutralTowerSwitchPlayerSide;
            OnNeutralBuildingLost(entity);
            OwnedNeutralBuildingsCnt--;
        }
    }

    private void HandleSpellDamageDealtTo(int damageValue)
    {
        OnUnitReceivedSpellDamage(damageValue);
    }

    private void HandleEntityChangedAggroTarget(Entity entity, Entity newTarget)
    {
        OnEntityChangedAggroTarget(entity, newTarget);
    }

    private void HandleDamageDealt(AttackHandler handler, Entity attackTarget)
    {
        // The reported damage is capped at the target's current health; a 50-damage effect on a
        // target with 30 health reports 30.
        float damageDealt = Mathf.Min(attackTarget.Model.CurrentHealth.AsFloat(), (float)handler.AttackConfig.WeaponEffectDefinition.EffectValue);
        OnAttackDamageDealt(handler.EntityBelongingTo, attackTarget, damageDealt, handler.AttackConfig);
    }

    private void HandleUnitApplyingDeathDamage(Entity dyingEntity, WeaponEffectDefinition wpnDef)
    {
        OnUnitDealingDeathDamage(dyingEntity, (float)wpnDef.EffectValue);
    }

    /// <summary>
    /// Reverses the neutral building bookkeeping from AddEntity and lowers the owned count.
    /// </summary>
    private void HandleNeutralBuildingLost(Entity entity)
    {
        BaseEntitites.Remove(entity);
        NeutralEntities.Remove(entity);
        entity.Model.OnDestroyed -= HandleNeutralBuildingLost;
        OnNeutralBuildingLost(entity);
        OwnedNeutralBuildingsCnt--;
    }

    /// <summary>
    /// Subscribed to OnDestroyed for every owned non-ghost entity, so OnOwnUnitDied fires for
    /// buildings as well as units.
    /// </summary>
    public void RemoveEntity(Entity entity)
    {
        entity.Model.OnEntityDamaged -= HandleUnitDamaged;
        entity.Model.OnDestroyed -= RemoveEntity;
        entity.Model.OnShooting -= HandleDamageDealt;
        entity.Model.OnMeleeDamageDealt -= HandleDamageDealt;
        entity.Model.OnDeathDamageApplied -= HandleUnitApplyingDeathDamage;
        entity.Model.OnAggroTargetChanged -= HandleEntityChangedAggroTarget;
        entity.Model.OnMultipleEntitiesHit -= HandleMultipleEntitiesHit;
        OwnedEntities.Remove(entity);
        OnOwnUnitDied(this);
    }

    /// <summary>
    /// BaseDestroyed is never set back to false in this class.
    /// </summary>
    public void HandleBaseDestroyed(Entity playerBaseEntity)
    {
        BaseDestroyed = true;
        BaseEntitites.Remove(playerBaseEntity);
        OnBaseDestroyed(Slot);
    }

    public void HandleBunkerDestroyed(Entity bunkerEntity)
    {
        // The running count is passed on as a float, so the second tower destroyed reports 2.
        DestroyedBaseTowersCnt++;
        BaseEntitites.Remove(bunkerEntity);
        OnBaseTowerDestroyed(Slot, (float)DestroyedBaseTowersCnt);
    }

    public void DestroyBase()
    {
        // Searches OwnedEntities, so the main base must still be owned; its health is set to 0
        // through the model.
        Entity entity = OwnedEntities.Find((Entity x) => x.EntityId == "ud_0_01");
        entity.Model.SetHealth(0f, 0f, true, false);
    }

    public void SetBattlePoints(int amount)
    {
        BattlePointsCount = amount;
        OnBattlePointsAmountChanged(BattlePointsCount);
    }

    public void AddBattlePoints(int change)
    {
        BattlePointsCount += change;
        OnBattlePointsAmountChanged(BattlePointsCount);
    }

    /// <summary>
    /// Max energy is an additive permanent mod with the config value, so later mods adjust it
    /// through the StatModSystem.
    /// </summary>
    private StatModDefinition GetBaseMaxEnergyStatMod(int energyPoints)
    {
        return new StatModDefinition {
            StatName = "MaxEnergyPoints",
            Value = energyPoints,
            Type = StatModType.Permanent,
            InfluenceType = StatModInfluenceType.Additional,
            Duration = 0f
        };
    }

    private StatModDefinition GetBaseEnergyGenSpeedStatMod()
    {
        return new StatModDefinition
        {
            StatName = "EnergyGenerationSpeed",
            Value = energyGenSpeedBase,
            Type = StatModType.Permanent,
            InfluenceType = StatModInfluenceType.Additional,
            Duration = 0f
        };
    }

    public void UpdatePlayer()
    {
        // Energy is added before stat mods tick, and the AI exists only for AI players, so
        // AI.ProgressUpdate is guarded by the type check.
        UpdateEnergyPoints();
        StatModSystem.Update();
        if (Type == PlayerType.AI) {
            AI.ProgressUpdate();
        }
        if (HasGhostHeroOnField) {
            // The ghost flag is cleared once no entity held by the local player has an id in the
            // hero's per-stage unit ids.
            bool flag = Level.Instance.EntitiesHeldByLocalPlayer.Find((Entity x) => HeroMechanic.HeroUnitIdsPerStage.Contains(x.EntityId));
            if (!flag) {
                HasGhostHeroOnField = false;
            }
        }
    }

    private void UpdateEnergyPoints()
    {
        // Energy grows by frame time multiplied by speed; at 0.5 per second, a 0.02 s frame adds
        // 0.01.
        float value = Time.deltaTime * EnergyGenerationSpeed;
        AdjustEnergyPoints(value);
    }

    public void AdjustEnergyPoints(float value)
    {
        // Energy is capped only from above: at 9.8 of 10, adding 0.5 gives 10, while
        // OnEnergyFilledUp still gets the full 0.5; paying 3 out of 5 gives 2.
        float newCommandoPointsAmount = Mathf.Min(MaxEnergyPoints, CurrentEnergyPoints + value);
        if (value > 0f) {
            OnEnergyFilledUp(value);
        }
        SetEnergyPoints(newCommandoPointsAmount);
    }

    public void SetEnergyPoints(float newCommandoPointsAmount)
    {
        CurrentEnergyPoints = newCommandoPointsAmount;
        // Unlimited energy pins the value to 10 regardless of the amount given or MaxEnergyPoints.
        if (UnlimitedEnergy) {
            CurrentEnergyPoints = 10f;
        }
        OnEnergyPointsChanged(CurrentEnergyPoints);
    }

    public void PayForEntity(Entity entity)
    {
        // Payment goes through AdjustEnergyPoints with the cost negated, so a paid cost does not
        // raise OnEnergyFilledUp.
        AdjustEnergyPoints(-entity.Model.CPCost);
    }

    public void AddStatMod(StatModDefinition statModDef, OriginDefinition origin)
    {
        StatModSystem.AddStatMod(statModDef, origin);
    }

    public void RemoveStatMod(StatModDefinition statModDef)
    {
        StatModSystem.RemoveStatMod(statModDef);
    }

    public void FillupHeroEnergy()
    {
        // Adds one step of the level-scaled hero generation speed and clamps to 0 to 100.
        float num = HeroEnergy + HeroEnergieGenerationSpeed;
        num = Mathf.Clamp(num, 0f, 100f);
        SetHeroEnergy(num);
    }

    public void FillupHeroEnergyRelativeByAmount(float amount)
    {
        // Scales the generation speed step by amount, so an amount of 0.5 adds half a step.
        float num = HeroEnergy + HeroEnergieGenerationSpeed * amount;
        num = Mathf.Clamp(num, 0f, 100f);
        SetHeroEnergy(num);
    }

    public void FillupHeroEnergyByAmount(float amount)
    {
        // Adds a flat amount that ignores generation speed and level.
        float num = HeroEnergy + amount;
        num = Mathf.Clamp(num, 0f, 100f);
        SetHeroEnergy(num);
    }

    /// <summary>
    /// Does not clamp the amount itself, and it raises OnHeroEnergyChanged on every call; any value
    /// below 100 re-arms the full latch.
    /// </summary>
    public void SetHeroEnergy(float amount)
    {
        HeroEnergy = amount;
        OnHeroEnergyChanged(amount);
        if (amount >= 100f) {
            if (!HeroEnergyFull) {
                HeroEnergyFull = true;
                OnHeroEnergyFilledUp();
            }
        } else {
            HeroEnergyFull = false;
        }
    }

    public OriginDefinition GetPlayerOriginDef()
    {
        // A new origin is built on each call, tying a stat mod to this player.
        return new OriginDefinition
        {
            Type = OriginType.Player,
            OriginPlayer = this
        };
    }

    public void FireOnUnitSpawnedByEntity()
    {
        OnEntitySpawnedByUnit();
    }

    public void Destroy()
    {
        // Removes the overtime subscription that Setup added.
        HeroMechanic.Destroy();
        Level.Instance.OnOvertimeBegan -= HandleOvertimeBegan;
    }

    public static PlayerSlot GetEnemySlotForSlot(PlayerSlot mySlot)
    {
        // Any slot other than Player1 or Player2, such as Neutral, maps to Neutral.
        PlayerSlot result = PlayerSlot.Neutral;
        if (mySlot == PlayerSlot.Player1) {
            result = PlayerSlot.Player2;
        } else if (mySlot == PlayerSlot.Player2) {
            result = PlayerSlot.Player1;
        }
        return result;
    }

    public static int GetPlayerIntForSlot(PlayerSlot slot)
    {
        // The local player's faction gives 1 and every other slot, including Neutral, gives 2.
        if (slot == GameManager.Instance.LocalPlayerFaction) {
            return 1;
        }
        return 2;
    }
}
