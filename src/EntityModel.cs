/*
 * Holds the gameplay state of one unit or building and turns changes to that state into events.
 * Setup reads an EntityConfig, seeds a StatModSystem with permanent base stats, sizes the body
 * collider and wires up the Rigidbody2D and RangeHandler. From then on, stat-backed properties
 * such as MaxHealth and MoveSpeed read from that system. Health, shield and conquer values are
 * computed on the master client or in single player and sent through the owning Entity.
 * SyncSetHealth and SyncedSetConquerStatus store the received values and raise the change events.
 * Weapon effects combine damage or healing with stat mods, and the public Fire methods let other
 * components raise this class's events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TrueSync;
using Utils;

public class EntityModel : MonoBehaviour
{
    /// <summary>
    /// RootObject must carry the Entity component that Setup stores as OwnEntity, and the
    /// Rigidbody2D that receives the configured weight.
    /// </summary>
    public GameObject Body, Shadow, RootObject, RuinGO;

    /// <summary>
    /// Searched by WeaponType for the primary weapon; for air units, Setup marks each handler as
    /// ignoring vision blockers.
    /// </summary>
    public List<AttackHandler> AttackHandlers;
    /// <summary>
    /// Lazily filled cache behind PrimaryWeaponAttackHandler.
    /// </summary>
    AttackHandler _primaryWeaponAttackHandlder;

    /// <summary>
    /// Support for multiple renderer per Unit, more info see see class for multiple renderer
    /// </summary>
    public List<MaterialsForRendererDefintion> MaterialsPerRenderer;
    /// <summary>
    /// Each setter receives the color info chosen in SetupMaterialForTargetSlot.
    /// </summary>
    public List<UnitShaderInfoSetter> ShaderInfoSetters;
    /// <summary>
    /// The color info applied last; the HitEffect case builds on it instead of looking up a team
    /// color.
    /// </summary>
    public UnitColorInfo CurrentUnitColorInfo;

    #region Minion

    /// <summary>
    /// Public backing field: writing it directly skips OnMasterEntityChanged, which only the
    /// MasterEntity property raises.
    /// </summary>
    public Entity _masterEntity;
    SwarmPosition _minionSwarmPos;
    bool _minionGoHome = false;
    public Transform MinionReturnTrans;
    /// <summary>
    /// Writing these fields directly skips the change events raised by ControlledMinionsAmount and
    /// MinionsInHangar.
    /// </summary>
    public int _controlledMinionsAmount, _minionsInHangar;

    #endregion Minion

    public GameObject _currentMoveTarget;
    /// <summary>
    /// Writing this field directly skips the sync call and OnAggroTargetChanged raised by the
    /// CurrentAggroTarget setter.
    /// </summary>
    public Entity _currentAggroTarget;
    /// <summary>
    /// Writing this field directly skips the transition events raised by the CurrentActionState
    /// setter.
    /// </summary>
    public EntityActionState _currentActionState;
    /// <summary>
    /// Decides which transitions of CurrentActionState raise the move events; Setup resets it to
    /// false.
    /// </summary>
    public bool IsAnimated;
    AnimatorState _animatorState;

    #region Buildings

    /// <summary>
    /// Only written through CurrentDeployTime, which raises OnDeployTimeChanged.
    /// </summary>
    TrueSync.FP _currentDeployTime;

    /// <summary> If the Building is deployed </summary>
    public bool IsDeployed;

    #endregion Buildings

    /// <summary>
    /// Determines who destroyed this unit (not shields!)
    /// </summary>
    public PlayerSlot LastPlayerDealingDamage;

    OwnerType _currentConquerOwner;
    public bool HPBarFollowsBody;

    public Vector2 HPBarOffset = Vector2.zero;

    /// <summary>
    /// Extra height which is added for enemy hp bars to units based on way point offsets. Only used for units!
    /// </summary>
    public float extraEnemyHPHeight;

    public Entity EntityToConquer;

    public List<Entity> PlayerSideDependentEntities;
    public List<StringToGameObjectMapping> MatchSideDependentElements;

    protected StatModSystem StatModSystem;
    public bool steadfast; //buildings shouldn't be pushed by units
    public bool IsShield;

    public bool WaitForSpecificDropCall, AttackAnimationControlledByHandler;
    bool _canAttack;
    public SerializableDataCollection GenericData;
    public Rigidbody2D Rigidbody2D;
    public RangeHandler RangeHandler;
    public GameObject RotationUnaffectedRoot;
    public bool DestroyOnSwitchPlayer = false;

    public AttackHandler PrimaryWeaponAttackHandler
    {
        get
        {
            // List.Find returns null when no handler is Primary, so in that case the search
            // repeats on every access instead of being cached.
            if (_primaryWeaponAttackHandlder == null)
            {
                _primaryWeaponAttackHandlder = AttackHandlers.Find(x => x.WeaponType == WeaponType.Primary);
            }

            return _primaryWeaponAttackHandlder;
        }
    }

    // make it read only! Change Entity.RootGameObject instead.
    public Entity OwnEntity { get; private set; }

    /// <summary>
    /// Each minion-related setter stores the value and raises its change event on every write, even
    /// when the value is unchanged.
    /// </summary>
    public Entity MasterEntity
    {
        get
        {
            return _masterEntity;
        }
        set
        {
            _masterEntity = value;
            OnMasterEntityChanged(value);
        }
    }

    public SwarmPosition MinionSwarmPos
    {
        get
        {
            return _minionSwarmPos;
        }
        set
        {
            _minionSwarmPos = value;
            OnSwarmPositionChanged(value);
        }
    }

    public bool MinionGoHome
    {
        get
        {
            return _minionGoHome;
        }
        set
        {
            _minionGoHome = value;
            OnMinionGoHomeChanged(value);
        }
    }

    public int ControlledMinionsAmount
    {
        get
        {
            return _controlledMinionsAmount;
        }
        set
        {
            _controlledMinionsAmount = value;
            OnControlledMinionsAmountChanged(value);
        }
    }

    public int MinionsInHangar
    {
        get
        {
            return _minionsInHangar;
        }
        set
        {
            _minionsInHangar = value;
            OnMinionsInHangarChanged(value);
        }
    }

    public GameObject MoveTarget { get; set; }
    public GameObject CurrentMoveTarget
    {
        get
        {
            return _currentMoveTarget;
        }
        set
        {
            if (_currentMoveTarget != value)
            {
                _currentMoveTarget = value;
            }
        }
    }

    public Entity CurrentAggroTarget
    {
        get
        {
            return _currentAggroTarget;
        }
        set
        {
            // The sync call and the event run before the field is updated, so handlers reading
            // CurrentAggroTarget still see the old target. Assigning the same target raises
            // nothing. OwnEntity must already be set by Setup.
            if (_currentAggroTarget != value)
            {
                OwnEntity.SyncAggroTarget(value);
                OnAggroTargetChanged(OwnEntity, value);
            }

            _currentAggroTarget = value;
        }
    }

    public bool CanBeDropped { get; set; }

    public bool IsDestroyed { get; set; }

    public PlayerSlot PlayerSlotBelongingTo { get; set; }

    /// <summary>
    /// Raises events only on transitions, by comparing the stored state with the new one before
    /// storing it. Animated entities use the explicit StartMoving and StopMoving states. Others
    /// treat entering Moving as a start and leaving it as a stop; for example, Moving to Idle
    /// raises OnStopMoving.
    /// </summary>
    public EntityActionState CurrentActionState
    {
        get
        {
            return _currentActionState;
        }
        set
        {
            if (IsAnimated)
            {
                if (_currentActionState != EntityActionState.StartMoving && value == EntityActionState.StartMoving)
                {
                    OnStartMoving();
                }

                if (_currentActionState != EntityActionState.StopMoving && value == EntityActionState.StopMoving)
                {
                    OnStopMoving();
                }
            }
            else
            {
                if (_currentActionState != EntityActionState.Moving && value == EntityActionState.Moving)
                {
                    OnStartMoving();
                }

                if (_currentActionState == EntityActionState.Moving && value != EntityActionState.Moving)
                {
                    OnStopMoving();
                }
            }

            // The else-if means one write raises at most one of the two attack events.
            if (_currentActionState != EntityActionState.Attacking && value == EntityActionState.Attacking)
            {
                OnStartAttacking(OwnEntity);
            }
            else if (_currentActionState == EntityActionState.Attacking && value != EntityActionState.Attacking)
            {
                OnStopAttacking(OwnEntity);
            }

            _currentActionState = value;
            // Raised on every write, including a write of the state already held.
            OnCurrentActionStateChanged(value);
        }
    }

    public AnimatorState AnimatorState
    {
        get { return _animatorState; }
        set { _animatorState = value; OnAnimatorStateChanged(value); }
    }

    public TrueSync.FP CurrentDeployTime
    {
        get
        {
            return _currentDeployTime;
        }
        set
        {
            _currentDeployTime = value;
            OnDeployTimeChanged(value);
        }
    }

    /// <summary>
    /// Starts true, so Setup only calls RangeHandler.Setup when IsGhost was cleared beforehand.
    /// </summary>
    bool _isGhost = true;

    public bool IsGhost
    {
        get
        {
            return _isGhost;
        }
        set
        {
            _isGhost = value;
        }
    }

    /// <summary>
    /// negative val = enemy has control, positive owner, 0 inbetween
    /// </summary>
    public float ConquerStatus { get; private set; }

    public OwnerType CurrentConquerOwner
    {
        get
        {
            return _currentConquerOwner;
        }
        set
        {
            // Assigning the current owner again raises no event.
            if (value != _currentConquerOwner)
            {
                _currentConquerOwner = value;
                OnCurrentConquerOwnerChanged(_currentConquerOwner);
            }
        }
    }

    public EntityConfig EntityConfig { get; set; }
    /// <summary>
    /// Stat-backed properties read StatModSystem, which is only created in Setup, and the float
    /// stat value is truncated to int.
    /// </summary>
    public int MaxHealth
    {
        get
        {
            return (int)StatModSystem.GetStatValue("MaxHealth");
        }
    }

    public int MaxShield
    {
        get
        {
            return (int)StatModSystem.GetStatValue("MaxShield");
        }
    }

    public float ShieldRegenSpeed { get { return StatModSystem.GetStatValue("ShieldRegenSpeed"); } }
    public int CPCost
    {
        get
        {
            // The config's base cost plus any CPCost stat adjustment; for example, a base of 5
            // with a +2 mod gives 7.
            return EntityConfig.CPCost + (int)StatModSystem.GetStatValue("CPCost");
        }
    }

    public bool IsStunned
    {
        get
        {
            // Any nonzero Stun value counts as stunned.
            return StatModSystem.GetStatValue("Stun") != 0;
        }
    }

    /// <summary>
    /// Holds 1 until Setup replaces it with the config's MaxHealth.
    /// </summary>
    TrueSync.FP _currentHealth = 1;

    public TrueSync.FP CurrentHealth
    {
        get
        {
            return _currentHealth;
        }
        set
        {
            _currentHealth = value;
        }
    }

    TrueSync.FP _currentShield = 1;

    public TrueSync.FP CurrentShield
    {
        get
        {
            return _currentShield;
        }
        set
        {
            _currentShield = value;
        }
    }

    public float MoveSpeed { get { return StatModSystem.GetStatValue("MoveSpeed"); } }

    public bool HasMaxHealth
    {
        get
        {
            // Compares against MaxHealth as modified by stat mods, not the raw config value.
            return CurrentHealth >= MaxHealth;
        }
    }

    public bool CanAttack
    {
        get
        {
            return _canAttack;
        }
        set
        {
            // The event fires before the field is stored, and on every write, so handlers reading
            // CanAttack still see the old value.
            OnCanAttacKStateChanged(value);
            _canAttack = value;
        }
    }

    public bool HasShield
    {
        // ShieldType.None marks an unshielded entity; other values are also tested for the
        // Regenerates flag when the stat system is seeded.
        get { return EntityConfig.ShieldInfo.Type != ShieldType.None; }
    }

    #region Setup

    void Update()
    {
        // Nothing ticks until Setup has created the stat system.
        if (this.StatModSystem == null)
            return;

        this.StatModSystem.Update();
    }

    /// <summary>
    /// The order of steps matters. EntityConfig is set first because HasShield and
    /// SetupStatModSystem read it. OwnEntity is looked up before SetColliderSize and the
    /// Rigidbody2D lookup, both of which go through it.
    /// </summary>
    public virtual void Setup(EntityConfig config, GameObject moveTarget)
    {
        EntityConfig = config;
        MoveTarget = moveTarget;

        IsAnimated = false;
        _currentHealth = config.MaxHealth;
        // The shield stays 0 unless the config defines one.
        _currentShield = 0;

        if (HasShield)
        {
            _currentShield = config.ShieldInfo.MaxAmount;
        }

        // Every later step that touches OwnEntity depends on this lookup.
        OwnEntity = RootObject.gameObject.GetComponent<Entity>();
        SetColliderSize();

        GenericData.Setup();

        SetupStatModSystem();

        // Remove foliage blocker for air units
        if (EntityConfig.UnitType == UnitType.Air)
        {
            foreach (var handler in AttackHandlers)
            {
                handler.IgnoreVisBlocker = true;
            }
        }

        Rigidbody2D = OwnEntity.GetComponent<Rigidbody2D>();

        if (Rigidbody2D != null)
        {
            // Drag is 20 / (mass / 5), that is 100 / mass: a mass of 5 gives a drag of 20, and a
            // mass of 10 gives 10. The mass read here is the one on the body before the configured
            // weight is assigned below.
            Rigidbody2D.drag = 20f / (Rigidbody2D.mass / 5f);
        }

        // Looked up again on RootObject, the same object that holds OwnEntity; config.Weight
        // becomes the body's mass.
        Rigidbody2D component = RootObject.gameObject.GetComponent<Rigidbody2D>();
        if (component != null)
        {
            component.mass = config.Weight;
        }
        else
        {
            Debug.Log("could not find rigidbody to apply weight");
        }


        // Hardcoded
        steadfast = (EntityConfig.UnitType == UnitType.Building);

        // Falls back to searching the children when no handler was assigned in the inspector.
        if (RangeHandler == null)
        {
            RangeHandler = OwnEntity.GetComponentInChildren<RangeHandler>();
        }

        if (RangeHandler == null)
            Debug.LogWarning("EntityModel: Missing RangeColliderHandler!");
        else if (!IsGhost)
            RangeHandler.Setup(this);
    }


    void SetColliderSize()// a bit hacky, but colliders have no common interface with setters for size 
    {
        // Only circle colliders can be resized here; the radius is taken directly from
        // EntityConfig.Size.
        CircleCollider2D circleBodyCollider = OwnEntity.BodyCollider as CircleCollider2D;

        if (circleBodyCollider == null)
        {
            Debug.LogWarning("EntityModel: Entity does not have a circle body collider. Unable to set body size.");
            return;
        }

        circleBodyCollider.radius = EntityConfig.Size;
    }


    public void EvaluateAdditionalData(List<StringToStringMapping> additionalData)
    {
        // Only the first MapSide entry counts; without one, no side-dependent element is touched.
        var mapSideMapping = additionalData.Find(x => x.Key == "MapSide");

        if (mapSideMapping != null)
        {
            foreach (var mapping in MatchSideDependentElements)
            {
                // Elements whose key differs from the MapSide value are deactivated, and matching
                // ones are left as they are rather than activated. For example, MapSide "Left"
                // hides every element keyed otherwise.
                if (mapping.Key != mapSideMapping.Value)
                {
                    mapping.GameObject.SetActive(false);
                }
            }
        }

        // Set AdditionalData
        foreach (var mapping in additionalData)
        {
            GenericData.SetString(mapping.Key, mapping.Value);
        }
    }


    public void Deploy()
    {
        // OnDeployFinished is raised before IsDeployed is set, so its handlers still read false.
        // Setting CurrentDeployTime afterwards raises OnDeployTimeChanged with the full deploy
        // time.
        OnDeployFinished();
        IsDeployed = true;
        CurrentDeployTime = EntityConfig.DeployTime;
    }

    #region Setup StatModSystem

    /// <summary>
    /// Seeds each base stat as a permanent additional mod with an undefined origin, so stat reads
    /// start from the config values. It subscribes to ticks and expiries so the handlers below can
    /// turn them into events.
    /// </summary>
    void SetupStatModSystem()
    {
        StatModSystem = new StatModSystem();
        StatModSystem.OnStatModTicked += HandleStatModTicked;
        StatModSystem.OnStatModExpired += HandleStatModExpired;

        int maxHealth = EntityConfig.MaxHealth;
        StatModDefinition healthStatMod = StatModDefinition.GetPermamentModWithName("MaxHealth", maxHealth, StatModInfluenceType.Additional);
        StatModSystem.AddStatMod(healthStatMod, OriginDefinition.GetStandardUndefinedOrigin());

        // Unshielded entities get a max shield of 0. Regen speed is only used when the shield type
        // carries the Regenerates flag; otherwise it is 0.
        float maxShield = HasShield ? EntityConfig.ShieldInfo.MaxAmount : 0;
        StatModDefinition shieldStatMod = StatModDefinition.GetPermamentModWithName("MaxShield", maxShield, StatModInfluenceType.Additional);
        StatModSystem.AddStatMod(shieldStatMod, OriginDefinition.GetStandardUndefinedOrigin());

        float shieldRegenSpeed = (HasShield && EntityConfig.ShieldInfo.Type.HasFlag(ShieldType.Regenerates)) ? EntityConfig.ShieldInfo.RegenSpeed : 0.0f;
        StatModDefinition regenSpeedStatMod = StatModDefinition.GetPermamentModWithName("ShieldRegenSpeed", shieldRegenSpeed, StatModInfluenceType.Additional);
        StatModSystem.AddStatMod(regenSpeedStatMod, OriginDefinition.GetStandardUndefinedOrigin());

        // AttackSpeed starts at a fixed 1.0 instead of a config value.
        StatModDefinition attackSpeedStatMod = StatModDefinition.GetPermamentModWithName("AttackSpeed", 1.0f, StatModInfluenceType.Additional);
        StatModSystem.AddStatMod(attackSpeedStatMod, OriginDefinition.GetStandardUndefinedOrigin());

        // The config's fixed-point move speed is converted to float for the stat system.
        StatModDefinition moveSpeedStatMod = StatModDefinition.GetPermamentModWithName("MoveSpeed", EntityConfig.MoveSpeed.AsFloat(), StatModInfluenceType.Additional);
        StatModSystem.AddStatMod(moveSpeedStatMod, OriginDefinition.GetStandardUndefinedOrigin());
    }

    #endregion Setup StatModSystem

    #region Colors

    /// <summary>
    /// Picks the color info for the target and stores it as CurrentUnitColorInfo. It pushes that
    /// info to every shader setter, then raises OnPlayerMaterialSet with true only for Player1 or
    /// Player2.
    /// </summary>
    public void SetupMaterialForTargetSlot(MaterialTarget targetSlot)
    {
        UnitColorInfo colorInfo;
        LevelUnitColorInfo levelUnitColorInfo = Level.Instance.UnitColorInfo;

        switch (targetSlot)
        {
            case MaterialTarget.Neutral:
                colorInfo = levelUnitColorInfo.TeamColorsPerPlayerSlot.Find(x => x.Slot == PlayerSlot.Neutral).Info;
                break;
            case MaterialTarget.Player1:
                colorInfo = levelUnitColorInfo.TeamColorsPerPlayerSlot.Find(x => x.Slot == PlayerSlot.Player1).Info;
                break;
            case MaterialTarget.Player2:
                colorInfo = levelUnitColorInfo.TeamColorsPerPlayerSlot.Find(x => x.Slot == PlayerSlot.Player2).Info;
                break;
            case MaterialTarget.HitEffect:
                colorInfo = CurrentUnitColorInfo; // same as currently applied color
                colorInfo.HighlightIntensity = levelUnitColorInfo.OnHitHighlightIntensity; // only override highlight
                break;
            case MaterialTarget.Ghost:
                colorInfo = levelUnitColorInfo.GhostColor;
                break;
            case MaterialTarget.WindwalkPlayer:
                colorInfo = levelUnitColorInfo.WindwalkColorsPerClientType.Find(x => x.ClientType == PlayerClientType.LocalPlayer).Info;
                break;
            case MaterialTarget.WindwalkEnemy:
                colorInfo = levelUnitColorInfo.WindwalkColorsPerClientType.Find(x => x.ClientType == PlayerClientType.OtherPlayer).Info;
                break;
            // Any other target gets a default UnitColorInfo.
            default:
                colorInfo = new UnitColorInfo();
                break;
        }
        CurrentUnitColorInfo = colorInfo;

        foreach (var unitShaderSetter in ShaderInfoSetters)
        {
            unitShaderSetter.SetColorInfo(colorInfo);
        }

        //kind of a workaround to allow visual feedback for the player
        bool isOwnSlot = (targetSlot == MaterialTarget.Player1 || targetSlot == MaterialTarget.Player2);
        FireGenericEvent("OnPlayerMaterialSet", isOwnSlot);
    }

    public void SetupMaterialForCurrentPlayerSlot()
    {
        // Neutral owners always use the neutral colors.
        MaterialTarget targetSlot = MaterialTarget.Neutral;
        if (PlayerSlotBelongingTo == PlayerSlot.Neutral)
        {
            targetSlot = MaterialTarget.Neutral;
        }
        else
        {
            PlayerSlot playerSlotBelongingTo = PlayerSlotBelongingTo;
            // In multiplayer, when the local player is Player2, the slot is passed through
            // Player.GetEnemySlotForSlot before choosing colors, so colors follow the local
            // player's view rather than the fixed slot.
            if (GameManager.Instance != null && GameManager.IsMultiplayer)
            {
                if(GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player2)
                {
                    //Enemy faction should be equal to colors of player1
                    playerSlotBelongingTo = Player.GetEnemySlotForSlot(playerSlotBelongingTo);
                }
            }
            // The cast relies on PlayerSlot and MaterialTarget sharing numeric values for the
            // player slots.
            targetSlot = (MaterialTarget)playerSlotBelongingTo;
        }

        SetupMaterialForTargetSlot(targetSlot);
    }

    #endregion Colors

    #endregion Setup

    /// <summary>
    /// Kills the entity. The entity is not removed here!
    /// </summary>
    public void Kill()
    {
        // A second Kill does nothing, because IsDestroyed is already set.
        if (IsDestroyed)
            return;

        IsDestroyed = true;

        // When ReadyToBeDestroy is false, the object stays until Remove is called. The coroutine
        // calls Remove after four seconds if nothing else has, and Remove stops the coroutine.
        if (!ReadyToBeDestroy)
        {
            RemoveSafetyCallRoutine = StartCoroutine(Co_RemoveSafetyCall());
        }

        // OnDestroyed is raised while the body collider is still enabled.
        OnDestroyed(OwnEntity);
        SetColliderActivation(false);

        if (RangeHandler != null)
        {
            RangeHandler.Destroy();
        }

        if (ReadyToBeDestroy)
        {
            Remove();
        }
    }

    /// <summary>
    /// Defaults to true, so Kill removes the entity at once.
    /// </summary>
    public bool ReadyToBeDestroy = true;

    Coroutine RemoveSafetyCallRoutine;

    /// <summary>
    /// Runs on this component, so it stops if this component's object is destroyed first.
    /// </summary>
    IEnumerator Co_RemoveSafetyCall()
    {
        yield return new WaitForSeconds(4.0f);

        Remove();
    }

    public void SwitchPlayer(PlayerSlot newPlayerSlot)
    {
        SyncedSwitchPlayer(newPlayerSlot);
    }

    /// <summary>
    /// Updates the slot, registers the entity with the new player, recolors it and resets its
    /// state, then raises OnSwitchPlayerSide last with the old and new slot.
    /// </summary>
    public void SyncedSwitchPlayer(PlayerSlot newOwnerSlot)
    {
        PlayerSlot oldSlot = PlayerSlotBelongingTo;

        PlayerSlotBelongingTo = newOwnerSlot;
        // Neutral owners are not registered with any player.
        if (Level.Instance != null && PlayerSlotBelongingTo != PlayerSlot.Neutral)
        {
            var player = Level.Instance.GetPlayerForSlot(PlayerSlotBelongingTo);
            if (player != null)
            {
                player.AddEntity(OwnEntity, false);
            }
            else
            {
                Debug.LogError("Cannot find Player-Object for new Entity-Owner : " + PlayerSlotBelongingTo);
            }
        }

        SetupMaterialForCurrentPlayerSlot();

        // Hidden entities stay hidden. Otherwise Idle goes through the setter, which raises the
        // stop-moving and stop-attacking events where they apply.
        if (CurrentActionState != EntityActionState.Hidden)
        {
            CurrentActionState = EntityActionState.Idle;
        }

        // Marks the entity destroyed without Kill, so there is no Remove call and no safety timer.
        if (DestroyOnSwitchPlayer)
        {
            SetColliderActivation(false);
            IsDestroyed = true;
            OnDestroyed(OwnEntity);
        }

        OnSwitchPlayerSide(OwnEntity, oldSlot, newOwnerSlot);
    }

    public bool EnemyIsInRange()
    {
        bool enemyInRange = false;

        // True when any primary handler reports an enemy. Other handlers are ignored, and an empty
        // list gives false.
        foreach (var item in AttackHandlers)
        {
            if (item.WeaponType == WeaponType.Primary)
            {
                enemyInRange = enemyInRange || item.EnemyInRange;
            }
        }
        return enemyInRange;
    }

    public void DropEntity()
    {
        OnEntityDropped();
    }


    #region Hidden stuff

    public static readonly List<string> IGNORED_LAYERS = new List<string>() { "Interactable", "Hidden", "TowerIsHidden" };

    public enum GenericDataEntries
    {
        UseBuildingSpawn,
        UseAlternativeSpawn,
    }

    /// <summary>
    /// The flag is written before the level is notified, so listeners read the new state.
    /// </summary>
    public void SetHiddenState(bool newState)
    {
        GenericData.SetBool("Hidden", newState);
        Level.Instance.FireEntityHiddenStateChanged(OwnEntity);
    }

    #endregion


    #region StatModSystem related stuff

    /// <summary>
    /// Every tick is reported. A DamageOverTime tick becomes a single damage effect, with the tick
    /// value truncated to int and credited to the origin player's slot. Such an origin must
    /// therefore carry both a weapon effect definition and a player.
    /// </summary>
    private void HandleStatModTicked(IStatMod statMod, OriginDefinition origin)
    {
        OnStatModSystemTick(statMod.StatName, statMod.Value);
        if (statMod.StatName == "DamageOverTime")
        {
            WeaponEffectDefinition weaponEffectDefinition = WeaponEffectDefinition.CreateSimpleDamageDefFromValue((int)statMod.Value, origin.OriginWeaponEffectDef.IsSpellEffect);
            WeaponEffect weaponEffect = new WeaponEffect();
            weaponEffect.SlotDealingEffect = origin.OriginPlayer.Slot;
            weaponEffect.WeaponEffectDefinition = weaponEffectDefinition;
            OnDoTTicked(weaponEffect, origin);
        }
    }

    private void HandleStatModExpired(string statName)
    {
        OnStatModSystemStatExpired(statName);

        // A Stun expiry also raises OnStunFinished, after the generic expiry event.
        if (statName == "Stun")
        {
            OnStunFinished();
        }
    }

    public void AddStatMod(StatModDefinition statModDef, OriginDefinition origin)
    {
        StatModSystem.AddStatMod(statModDef, origin);

        // Adding a Stun through this method raises OnUnitStunned after the mod is in place.
        if (statModDef.StatName == "Stun")
        {
            OnUnitStunned();
        }
    }

    public void RemoveStatMod(StatModDefinition statModDef)
    {
        StatModSystem.RemoveStatMod(statModDef);
    }

    public bool HasStatMod(string statName)
    {
        return StatModSystem.HasStat(statName);
    }

    /// <summary>
    /// Passes selfDamage as true; in replay mode SetHealth still raises the value to 1.
    /// </summary>
    public void ReduceHealthToZero()
    {
        //also kills windwalking units
        SetHealth(0, 0, true);
    }


    #endregion StatModSystem related stuff


    #region HealthAndShield

    /// <summary>
    /// Negative values damage and positive values heal. With hitShield, the shield absorbs damage
    /// first. For example, shield 30, health 100 and value -50 give a new shield of max(30 - 50, 0)
    /// = 0 and a shieldDiff of 30. The damage left is -50 + 30 = -20, so health becomes 80.
    /// </summary>
    public void AdjustHealth(float value, bool selfDamage = false, bool hitShield = false)
    {
        // Other clients ignore the call and only receive the synced result.
        if (PhotonNetwork.isMasterClient || GameManager.IsSinglePlayer)
        {
            float damageToDeal = value;
            float newShieldValue = CurrentShield.AsFloat();
            // Healing never touches the shield, and neither does damage without hitShield.
            if (value < 0 && HasShield && hitShield)
            {
                float currentShield = CurrentShield.AsFloat();
                newShieldValue = Mathf.Max(CurrentShield.AsFloat() + damageToDeal, 0.0f);
                float shieldDiff = currentShield - newShieldValue;

                damageToDeal += shieldDiff;
            }

            // Healing is capped at MaxHealth. There is no lower bound here; SyncSetHealth floors
            // the stored value at 0.
            float updatedHealthValue = Mathf.Min(MaxHealth, CurrentHealth.AsFloat() + damageToDeal);
            SetHealth(updatedHealthValue, newShieldValue, selfDamage);
        }
    }

    public void SetHealth(float newHealthVal, float newShieldVal, bool selfDamage = false, bool replayControlled = false)
    {
        // Outside replay-driven calls, a replay never lets health reach 0 or below; the value
        // becomes 1 instead.
        if (!replayControlled && GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay && newHealthVal <= 0.0f)
        {
            Debug.Log("Not allowing to kill unit!");
            newHealthVal = 1;
        }

        // Both values are capped at their stat maximums before being applied or sent.
        float newHealth = Mathf.Min(MaxHealth, newHealthVal);
        float newShield = Mathf.Min(MaxShield, newShieldVal);

        // Minions apply the values directly on the calling client; other entities send them
        // through Entity, and only from the master client or in single player.
        if (GenericData.GetBool("IsMinion"))
        {
            SyncSetHealth(newHealth, newShield, selfDamage);
        }
        else
        {
            if (PhotonNetwork.isMasterClient || GameManager.IsSinglePlayer)
            {
                OwnEntity.SendSetHealth(newHealth, newShield, selfDamage);
            }
        }
    }


    /// <summary>
    /// Stores values floored at 0 and raises events in a fixed order: damage first, then health and
    /// shield updates, then the shield threshold events. For example, going from health 80 and
    /// shield 20 to health 50 and shield 0 gives diffs of -30 and -20, so OnEntityDamaged receives
    /// 50.
    /// </summary>
    public void SyncSetHealth(float newHealthVal, float newShieldVal, bool selfDamage)
    {
        var previousHealth = CurrentHealth.AsFloat();
        var healthVal = Mathf.Max(0, newHealthVal);
        var previousShield = CurrentShield.AsFloat();
        var shieldVal = Mathf.Max(0, newShieldVal);

        float healthDiff = newHealthVal - CurrentHealth.AsFloat();
        float shieldDiff = newShieldVal - CurrentShield.AsFloat();

        CurrentHealth = healthVal;
        CurrentShield = shieldVal;

        // The reported damage sums the lost shield and lost health, computed from the values
        // passed in, not the floored ones.
        if (shieldDiff < 0 || healthDiff < 0)
        {
            var weaponDamage = -shieldDiff + -healthDiff;
            OnEntityDamaged(OwnEntity, weaponDamage, selfDamage);
        }

        OnCurrentHealthUpdated(OwnEntity, previousHealth, healthVal, selfDamage);
        OnCurrentShieldUpdated(OwnEntity, previousShield, shieldVal, selfDamage);

        // OnShieldBroke fires only when the shield crosses from above 0 to 0, and
        // OnShieldRegenerated only when it crosses back above 0.
        if (previousShield > 0 && CurrentShield <= 0)
        {
            OnShieldBroke();
        }

        if (previousShield <= 0 && shieldVal > 0)
        {
            OnShieldRegenerated();
        }
    }

    /// <summary>
    /// Restores full health and shield, clears IsDestroyed and re-enables the collider before
    /// raising the revive events. For non-minions on a non-master client, SetHealth sends nothing.
    /// </summary>
    public void Revive()
    {
        SetHealth(MaxHealth, MaxShield);
        IsDestroyed = false;
        SetColliderActivation(true);

        OnRevive();
        Level.Instance.FireEntityRevived(OwnEntity);
    }

    #endregion HealthAndShield


    #region ConquerStatus

    /// <summary>
    /// The value is clamped in SetConquerStatus; for example, 0.8 plus 0.5 gives 1.3, stored as 1.
    /// </summary>
    public void AdjustConquerStatus(float valChange)
    {
        var newValue = ConquerStatus + valChange;
        SetConquerStatus(newValue);
    }

    /// <summary>
    /// For syncing there is an extra call where Master sends changed value!
    /// </summary>
    public void SetConquerStatus(float newValue)
    {
        // This reads as (multiplayer and master client) or single player; other clients wait for
        // the synced value.
        if (GameManager.IsMultiplayer && PhotonNetwork.isMasterClient
            || GameManager.IsSinglePlayer)
        {
            float value = Mathf.Clamp(newValue, -1f, 1f);
            OwnEntity.SyncSetConquerStatus(value);
        }
    }

    public void SyncedSetConquerStatus(float newValue)
    {
        // Stores the value as received, without clamping it again.
        ConquerStatus = newValue;
        OnConquerStatusChanged(ConquerStatus);
    }

    #endregion ConquerStatus

    /// <summary>
    /// Works out the effect's value, applies it as damage or healing, and then, if the target
    /// survived, applies the effect's stat mod.
    /// </summary>
    public void ApplyWeaponEffect(WeaponEffect weaponEffect, DamageOriginInfo damageOrigin, bool hitShield)
    {
        WeaponEffectDefinition effectDefinition = weaponEffect.WeaponEffectDefinition;

        float damageValue = effectDefinition.EffectValue;

        // Spell effects against Base entities use BaseBuildingEffectValue instead of the normal
        // value.
        bool isBaseSpell = effectDefinition.IsSpellEffect && EntityConfig.EntityType == EntityType.Base;

        if (isBaseSpell)
        {
            damageValue = effectDefinition.BaseBuildingEffectValue;
        }

        // Effects flagged this way deal no direct value and act only through their stat mod.
        if (weaponEffect.WeaponEffectDefinition.OnlyUseStatModEffectDamage)
        {
            damageValue = 0;
        }

        if (effectDefinition.IsSpellEffect)
        {
            // The reported spell damage is capped at the health before the hit; for example, 120
            // damage against 80 health reports 80.
            float spellDamageTaken = System.Math.Min(damageValue, CurrentHealth.AsFloat());
            OnSpellDamageDealtTo((int)spellDamageTaken);
        }

        // Damage goes through the shield when hitShield is set and records the dealing slot. Every
        // other effect type heals by the value and ignores the shield.
        if (effectDefinition.WeaponEffectType == WeaponEffectType.Damage)
        {
            LastPlayerDealingDamage = weaponEffect.SlotDealingEffect;
            AdjustHealth(-damageValue, false, hitShield);
        }
        else
        {
            AdjustHealth(damageValue);
        }

        // A target that died from this hit gets no stat mod.
        if (IsDestroyed)//not healed back after death
            return;

        var statModName = effectDefinition.StatMod.StatName;

        // A null or empty stat name means the effect has no stat mod.
        if (statModName != string.Empty && statModName != null)
        {
            Player originPlayer = Level.Instance.GetPlayerForSlot(weaponEffect.SlotDealingEffect);
            OriginDefinition originDef = OriginDefinition.GetStandardWeaponEffectOrigin(
                weaponEffect.WeaponEffectDefinition, 
                damageOrigin.Entity,
                originPlayer);

            StatModDefinition statModDef = effectDefinition.StatMod;

            // For base spells, the stat mod is rebuilt from its id with the base building value
            // and the attacker's level, so damageOrigin.Entity must be set.
            if (isBaseSpell)
            {
                statModDef = StatModData.GetStatModDefForId(statModDef.UniqueId, effectDefinition.BaseBuildingEffectValue, damageOrigin.Entity.Model.EntityConfig.Level);
            }
            //Container for statmods that get refreshed
            switch (statModName)
            {
                // DamageOverTime and Stun reset the lifetime of a mod already present instead of
                // adding another one; Stun also raises OnUnitStunned.
                case "DamageOverTime":
                case "Stun":
                    StatModSystem.OverrideStatMod(statModDef, originDef, StatModOverrideType.ResetLifeTime);
                    switch (statModName)
                    {
                        case "Stun":
                            OnUnitStunned();
                            break;
                    }
                    break;
                default:
                    // This adds the statModDef worked out above, base-scaled for base spells.
                    StatModSystem.AddStatMod(statModDef, originDef);
                    break;
            }
        }
    }

    #region Various

    /// <summary>
    /// Does nothing for entities without a body collider.
    /// </summary>
    public void SetColliderActivation(bool newActivation)
    {
        if (OwnEntity.BodyCollider == null)
            return;

        OwnEntity.BodyCollider.enabled = newActivation;
    }

    public bool EntityIsSelf(Entity entity)
    {
        return entity == OwnEntity;
    }

    /// <summary>
    /// Unlike Remove, this raises OnInstantDestroy and does not stop the safety coroutine.
    /// </summary>
    public void Destroy()
    {
        OnInstantDestroy(OwnEntity);
        Destroy(OwnEntity.gameObject);
    }

    /// <summary>
    /// Called when the game object is removed from game.
    /// </summary>
    public void Remove()
    {
        // Ghosts still go through the full removal.
        if (IsGhost)
            Debug.Log("Removing Ghost");
        
        // Stopping the timer keeps Remove from running a second time after four seconds.
        if (RemoveSafetyCallRoutine != null)
        {
            StopCoroutine(RemoveSafetyCallRoutine);
        }
        OnRemove(OwnEntity);
        Destroy(OwnEntity.gameObject);
    }

    /// <summary>
    /// C# only lets the declaring class raise its events, so each Fire method forwards its
    /// arguments unchanged to one event.
    /// </summary>
    public void FireOnShooting(AttackHandler myAttackHandler, Entity attackedTarget)
    {
        OnShooting(myAttackHandler, attackedTarget);
    }

    public void FireDealtMeleeDamage(AttackHandler attackHandler, Entity attackedTarget)
    {
        OnMeleeDamageDealt(attackHandler, attackedTarget);
    }

    public void FireOnSuicideDamage()
    {
        OnSuicideDamage();
    }

    public void FireOnWeaponAimChanged(AttackHandler attackHandler, float newAngle, string laterAngleTarget)
    {
        OnWeaponAngleChanged(attackHandler, newAngle, laterAngleTarget);
    }

    public void FireAnimatorShootEvent(int index)
    {
        OnAnimatorShoot(index);
    }

    public void FireOnMinionExit()
    {
        OnMinionExit();
    }

    public void FireOnSpawnUnit()
    {
        OnSpawningUnit();
    }

    public void FireOnOpenHangar()
    {
        OnOpenHangar();
    }

    public void FireOnCloseHangar()
    {
        OnCloseHangar();
    }
    public void FireOnSpecificDropCall()
    {
        OnSpecificDropCall();
    }

    public void FireOnStartAttackingSpecific()
    {
        OnStartAttackingSpecific();
    }

    public void FireOnStopAttackingSpecific()
    {
        OnStopAttackingSpecific();
    }

    public void FireGenericEvent(string eventId, object value = null)
    {
        OnGenericEvent(eventId, value);
    }

    public void FireDeathDamageDealt(WeaponEffectDefinition wpnDef)
    {
        OnDeathDamageApplied(OwnEntity, wpnDef);
    }

    internal void FireOnMultipleEntitiesHit(List<float> damagesDealt)
    {
        OnMultipleEntitiesHit(damagesDealt);
    }

    /// <summary>
    /// Raises the removal event without destroying anything; ghosts get OnGhostRemove instead of
    /// OnRemove.
    /// </summary>
    public void FireOnRemove()
    {
        if (IsGhost)
        {
            OnGhostRemove(OwnEntity);
        }
        else
        {
            OnRemove(OwnEntity);
        }
    }

    #region Events

    /// <summary>
    /// Unity calls this when the object is destroyed. It drops the subscribers of the listed
    /// events; events not listed here keep theirs.
    /// </summary>
    private void OnDestroy()
    {
        this.OnCurrentHealthUpdated = null;
        this.OnPositionChanged = null;
        this.OnDestroyed = null;
        this.OnInstantDestroy = null;
        this.OnEntityDamaged = null;
        this.OnCurrentActionStateChanged = null;
        this.OnEntityDropped = null;
        this.OnDoTTicked = null;
        this.OnDeployFinished = null;
        this.OnDeployTimeChanged = null;
        this.OnStatModSystemTick = null;
        this.OnSuicideDamage = null;
        this.OnShooting = null;
        this.OnStartMoving = null;
        this.OnStopMoving = null;
        this.OnSwitchPlayerSide = null;
        this.OnRemove = null;
    }

    /// <summary>
    /// HealthVal changed. Returns own Entity, old value, new Value, self damage flag.
    /// </summary>
    public event Action<Entity, float, float, bool> OnCurrentHealthUpdated = delegate { };
    /// <summary>
    /// Each event starts with an empty delegate, so raising it needs no null check.
    /// </summary>
    public event Action<Entity, float, float, bool> OnCurrentShieldUpdated = delegate { };

    public event Action OnShieldBroke = delegate { };
    public event Action OnShieldRegenerated = delegate { };

    public event Action OnPositionChanged = delegate { };

    public event Action<Entity> OnDestroyed = delegate { };
    public event Action<Entity> OnInstantDestroy = delegate { };

    /// <summary>
    /// Passes the entity, the combined shield and health loss, and the self-damage flag.
    /// </summary>
    public event Action<Entity, float, bool> OnEntityDamaged = delegate { };

    public event Action<EntityActionState> OnCurrentActionStateChanged = delegate { };

    public event Action OnEntityDropped = delegate { };

    public event Action<WeaponEffect, OriginDefinition> OnDoTTicked = delegate { };

    public event Action OnDeployFinished = delegate { };
    /// <summary>
    /// Carries the new deploy time, set to the full config deploy time by Deploy.
    /// </summary>
    public event Action<FP> OnDeployTimeChanged = delegate { };

    public event Action<string, float> OnStatModSystemTick = delegate { };
    public event Action<string> OnStatModSystemStatExpired = delegate { };

    public event Action OnSuicideDamage = delegate { };

    public event Action<AttackHandler, float, string> OnWeaponAngleChanged = delegate { };

    public event Action<AttackHandler, Entity> OnShooting = delegate { };

    public event Action<AttackHandler, Entity> OnMeleeDamageDealt = delegate { };

    public event Action<Entity, WeaponEffectDefinition> OnDeathDamageApplied = delegate { };

    public event Action OnStartMoving = delegate { };
    public event Action OnStopMoving = delegate { };


    /// <summary>
    /// Passes the entity, the old slot and the new slot.
    /// </summary>
    public event Action<Entity, PlayerSlot, PlayerSlot> OnSwitchPlayerSide = delegate { };

    public event Action<Entity> OnRemove = delegate { };
    public event Action<Entity> OnGhostRemove = delegate { };

    public event Action<int> OnAnimatorShoot = delegate { };

    /// <summary>
    /// Carries the stored status, which SetConquerStatus keeps between -1 and 1.
    /// </summary>
    public event Action<float> OnConquerStatusChanged = delegate { };
    public event Action<OwnerType> OnCurrentConquerOwnerChanged = delegate { };

    public event Action<Entity> OnStartAttacking = delegate { };
    public event Action OnStartAttackingSpecific = delegate { };
    public event Action<Entity> OnStopAttacking = delegate { };
    public event Action OnStopAttackingSpecific = delegate { };

    public event Action<Entity, Entity> OnAggroTargetChanged = delegate { };
    public event Action<int> OnControlledMinionsAmountChanged = delegate { };
    public event Action<Entity> OnMasterEntityChanged = delegate { };
    public event Action<SwarmPosition> OnSwarmPositionChanged = delegate { };

    public event Action<bool> OnMinionGoHomeChanged = delegate { };
    public event Action<int> OnMinionsInHangarChanged = delegate { };

    public event Action OnMinionExit = delegate { };
    public event Action OnSpawningUnit = delegate { };

    public event Action OnOpenHangar = delegate { };
    public event Action OnCloseHangar = delegate { };

    public event Action OnRevive = delegate { };

    public event Action OnSpecificDropCall = delegate { };

    public event Action OnUnitStunned = delegate { };
    public event Action OnStunFinished = delegate { };


    /// <summary>
    /// Raised before the new value is stored.
    /// </summary>
    public event Action<bool> OnCanAttacKStateChanged = delegate { };

    /// <summary>
    /// Incoming damage if it is an spell based ability
    /// </summary>
    public event Action<int> OnSpellDamageDealtTo = delegate { };

    /// <summary>
    /// Carries an event id and an optional value; for example, OnPlayerMaterialSet is sent with a
    /// bool.
    /// </summary>
    public event Action<string, object> OnGenericEvent = delegate { };

    public event Action<AnimatorState> OnAnimatorStateChanged = delegate { };

    public event Action<List<float>> OnMultipleEntitiesHit = delegate { };

    #endregion Events

    #endregion Various
}
