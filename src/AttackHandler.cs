using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using TrueSync;
using UnityEngine;
using Warzone.Helper;
using Warzone.Systems;

public class AttackHandler : MonoBehaviour {

    #region Variables

    /// <summary>
    /// A method can subscribe to this event,
    /// when it wants to be informed about an attack.
    /// The handling method is informed BEFORE any actual attacking takes place.
    /// </summary>
    public event Action<Entity> OnAttacking = delegate(Entity _targetEntity) {
        
    };
    
    public event Action<int> OnProjectileFired = delegate(int currentMuzzle) {
        
    };

    public event Action OnDealtMeleeDamage = delegate {
        
    };

    /// <summary>
    /// A method can subscribe to this event,
    /// when it wants to be informed about a new attack target.
    /// </summary>
    public event Action<Entity> OnTargetChanged = delegate(Entity _targetEntity) {
    };

	public string                   AttackId;                        // ID of this AttackHandler
	public WeaponType               WeaponType;                      // Name of weapon type

    public GameObject[]             AttackPrefabs;                   // All Prefabs that can be used by this attack
    public Transform[]              AttackSpawnPositions;            // All SpawnPositions for the visual representations
    public int                      WeaponIndex;                     // Specify Weapon to identify animator events for weaponIndex  

    public bool                     MinionControlled;                // Specifies whether or not this attack is controlled by a minion

    public float                    AnimationLengthOverride;            // Length of the attack animation. Needed as events for animations are not implemented on all units yet.
    public bool                     ControlAttackAnimation;             // Specifies whether or not the attack animation is controlled by the attack or not
    public bool                     WaitWithAttackForAnimationEvent;    // Specifies whether or not the attack is actually triggered by animation, or on call


    public bool                     IgnoreTurretRotation;               // Attack fires even if turret is not aligned to target
    public Transform                OverrideRotationTarget;             // Specify an OverrideRotationTarget (if an animator is used for example)
    public Transform                RotationRefTrans;                   // Take this transform as a reference for the attack rotation

    public bool                     IgnoreVisBlocker;

    private bool _attackingAllowed = true;                              // This Attack is allowed to Attack, but does not have to!

    private Entity                  CurrentAttackTargetFromLastCheck;   // Entity that was the target last frame

    public Quaternion               StartingRot;                        // How the turret was rotated at the beginning (needed for the turrets to return to their starting rotation)
    public Vector3                  StartingUpVector;

    private EntityModel             Model;                              // Reference to Model of the Entity
    
    private Stopwatch               AttackStopwatch;                    // Timer for the time until the attack is ready

    private bool                    SetupFinished;                      // States if the Setup of this AttackHandler has finished

    public List<Entity>             EnemiesInRange;                     // List of all enemy Entities which are in the AttackRange of this AttackHandler, sorted by distance in ascending order
	public List<Entity>             EntitiesInRange;                    // List of all Entities (both enemy and own) which are in the AttackRange of this AttackHandler, sorted by distance in ascending order
    private List<Entity>            EntitiesInMinRange;

    private int                     CurrentProctileNumber = 0;          // Number of projectile that is being thrown. Can be used to alternate between two or more projectiles that are thrown
    
    private ContinuousProjectile    ContinuousProjectile;               // Reference to the continuous projectile

    private Entity                  DashTarget;

    private Coroutine               BurstCoroutine;                     // Reference to coroutine that controls burst attack

    protected StatModSystem         StatModSystem;

    public float                    AllowedAttackRadius = 1f;       //how much diff angle between target and current turret angle is allowed to still attack

    #endregion

    #region Properties
    
    private string LOG_TAG
    {
        get { return "AttackHandler-" + this.AttackId; }
    }

    public bool EnemyInRange
    {
        get
        {
            return this.EnemiesInRange.Count > 0;  
        }
    }
    
    /// <summary>
    /// Specifies if this Attack is allowed to fire.
    /// </summary>
    public bool AttackingAllowed
    {
        get { return this._attackingAllowed; }
        set
        {
            this._attackingAllowed = value;
            this.HandleAttackingAllowedChanged(value);
        }
    }

    /// <summary>
    /// Reading this getter has side effects: when the nearest enemy differs from the last value
    /// read, it sends the new target to the other players before returning it. Every read, even
    /// from a guard check, can therefore trigger a sync.
    /// </summary>
    public Entity CurrentAttackTarget
    {
        get
        {
            if (this.EnemiesInRange != null && this.EnemiesInRange.Count > 0)
            {
                // EnemiesInRange[0] is the target because the list is kept sorted by distance,
                // nearest first.
                if (this.CurrentAttackTargetFromLastCheck != this.EnemiesInRange[0])
                {
                    this.SyncTarget(this.EnemiesInRange[0]);
                }

                this.CurrentAttackTargetFromLastCheck = this.EnemiesInRange[0];
                return this.EnemiesInRange[0];
            }
            else
            {
                // The null target is synced only once, when a target is lost. Later reads with an
                // empty list send nothing.
                if (this.CurrentAttackTargetFromLastCheck != null)
                {
                    this.SyncTarget(null);
                }

                this.CurrentAttackTargetFromLastCheck = null;
                return null;
            }
        }
    }

    public bool IsIdle
    {
        get { return this.EnemiesInRange.Count == 0 && this.transform.localRotation == this.StartingRot; }
    }
    
    private PlayerSlot PlayerBelongingTo
    {
        get { return this.Model.PlayerSlotBelongingTo; }
    }

    /// <summary>
    /// Indicates whether this attack is currently ready to fire.
    /// </summary>
    private bool AttackReady { get { return this.AttackStopwatch.TimeIsUp; } }

    /// <summary>
    /// The time still remaining until this attack can fire again.
    /// </summary>
    public float TimeUntilAttackReady {get { return this.AttackStopwatch.RunningTimeLeft; }}
    
    public WeaponConfig AttackConfig { get; private set; }

    public WeaponTargetType WeaponTargetType
    {
        get { return this.Model.EntityConfig.WeaponTargetType; }
    }
    
    private FP AttackSpeed {get { return (FP)StatModSystem.GetStatValue("AttackSpeed"); }}

    private FP AttackRange {get { return this.AttackConfig.AttackRange; }}
    
    public FP TurretRotationSpeed
    {
        get { return this.AttackConfig.TurretRotationSpeed; }
    }

    private WeaponEffectDefinition DamageDefinition { get { return this.AttackConfig.WeaponEffectDefinition; } }

    private float BurstFrequenz {get { return this.AttackConfig.BurstFrequenz; }}

    public Entity EntityBelongingTo { get { return this.Model.OwnEntity; } }


    #region Type checking

    /// <summary>
    /// Indicates whether this attack is a ranged attack.
    /// </summary>
    public bool IsRangedAttack
    {
        get { return this.AttackConfig.AttackType.HasFlag(AttackType.Ranged); }
    }

    /// <summary>
    /// Indicates whether this attack perform melee attacks.
    /// </summary>
    public bool IsMeleeAttack
    {
        get { return this.AttackConfig.AttackType.HasFlag(AttackType.Melee); }
    }

    /// <summary>
    /// Indicates whether this attack is a burst fire.
    /// </summary>
    public bool IsBurstAttack
    {
        get { return this.AttackConfig.BurstFrequenz > 0; }
    }

    /// <summary>
    /// Indicates whether this attack is a continuous fire attack.
    /// </summary>
    private bool IsContinuousAttack
    {
        get { return this.AttackConfig.AttackType.HasFlag(AttackType.Continuous); }
    }

    /// <summary>
    /// Indicates whether this attack is a dash (one-time movement + attack).
    /// </summary>
    public bool IsDashAttack
    {
        get { return this.AttackConfig.AttackType.HasFlag(AttackType.Dash); }
    }
    
    #endregion

    public bool AlignedToEnemy
    {
	    get
	    {
	        if (this.CurrentAttackTarget != null)
	        {
	            return TurretAlignedToTarget();
	        }
	        else
	        {
	            return false;
	        }
	    }
	}
    
    /// <summary>
    /// Indicates the minimum attack range.
    /// </summary>
    private float MinRange {get { return this.AttackConfig.MinAttackRange; }}
    

    #endregion




    public void Awake()
    {
        
    }
    
    /// <summary>
    /// Is called from the EntityModels SetupPhase1() method to initialize the attack.
    /// At this point, the assigned attack values are known
    /// </summary>
    ///<param name="config">Attack config.</param>
    public void Setup(WeaponConfig config, EntityModel model)
    {
        // Set model
        this.Model = model;
        
        // Setup attack config
        this.AttackConfig = config;
        
        // Setup Range
        this.EntitiesInRange = new List<Entity>();
        this.EnemiesInRange = new List<Entity>();
        this.EntitiesInMinRange = new List<Entity>();
        this.AttackStopwatch = new Stopwatch();

        // The rotation is captured at setup and used by IsIdle to tell whether the turret has
        // returned to its start.
        this.StartingRot = this.transform.localRotation;
        this.StartingUpVector = this.transform.up;

        this.SetupStatModSystem();
        // The first shot waits FirstStrikeAttackSpeed instead of the normal reload time.
        this.SetupAttackTimerForFirstStrike();
        
        Transform refTrans = this.transform;
        if (this.RotationRefTrans != null)
        {
            refTrans = this.RotationRefTrans;
        }
        
        // Air units and weapons with IgnoreVisBlocker see through blockers.
        bool checkVisBlocker = this.Model.EntityConfig.UnitType != UnitType.Air && !this.IgnoreVisBlocker;

        this.Model.RangeHandler.RegisterRange(
            this.AttackRange.AsFloat(),
            this.AttackConfig.ArcSize,
            refTrans,
            (addedEntity) =>
            {
                this.HandleEntityEnteredRange(addedEntity);
            },
            (removedEntity) =>
            {
                this.HandleEntityLeftRange(removedEntity);
            },
            checkVisBlocker, //checkVisBlocker
            false //ignore self rotation
            );

        if (this.AttackConfig.HasMinRange)
        {
            this.Model.RangeHandler.RegisterRange(
                MinRange,
                this.AttackConfig.ArcSize,
                this.RotationRefTrans,
                (addedEntity) =>
                {
                    this.HandleEntityEnteredMinRange(addedEntity);
                },
                (removedEntity) =>
                {
                    this.HandleEntityLeftMinRange(removedEntity);
                },
                false, //checkVisBlocker
                false //ignore self rotation
                );
        }


        this.Model.OnAnimatorShoot += this.HandleAnimatorShoot;
        this.Model.OnSuicideDamage += this.HandleSuicideDamage;
        this.Model.OnSwitchPlayerSide += this.HandlePlayerSideSwitched;
        this.OnTargetChanged += this.HandleTargetChanged;
        this.Model.OnUnitStunned += this.HandleUnitStunned;
        this.Model.OnRevive += this.HandleUnitRevived;
        this.Model.OnStunFinished += this.HandleStunFinished;
        this.Model.OnGenericEvent += this.HandleGenericEvent;

        this.SetupFinished = true;
    }

    private void HandleGenericEvent(string eventName, object ignoreVal)
    {
        if(eventName == "OnDashTargetReached")
        {
            if(IsDashAttack)
            {
                FinishDash();
            }
        }
    }

    private void HandleUnitRevived()
    {
        this.UpdateEnemiesInRangeList();
    }
    

    private void OnDestroy()
    {
        if (this.ContinuousProjectile != null)
        {
            this.ContinuousProjectile.OnRelease -= this.HandleContinuousProjectileWasReleased;
            this.ContinuousProjectile.DestroyProjectile(null, null, EntityTypes.Projectiles);
            this.ContinuousProjectile = null;
        }
        
        // Handlers are removed only for non-ghost models. OnAttacking and the range callbacks stay
        // registered.
        if (this.Model != null && !this.Model.IsGhost)
        {
           
            this.Model.OnAnimatorShoot -= this.HandleAnimatorShoot;
            this.Model.OnSuicideDamage -= this.HandleSuicideDamage;
            this.Model.OnSwitchPlayerSide -= this.HandlePlayerSideSwitched;
            this.OnTargetChanged -= this.HandleTargetChanged;
            this.Model.OnUnitStunned -= this.HandleUnitStunned;
            
            
            this.Model.OnStunFinished -= this.HandleStunFinished;
            this.Model.OnRevive -= this.HandleUnitRevived;
            this.Model.OnGenericEvent -= this.HandleGenericEvent;
        }

    }

    /// <summary>
    /// Switching target cancels an active beam or burst, so neither keeps hitting the old target.
    /// </summary>
    private void HandleTargetChanged(Entity obj)
    {
        //if current attack is a continuous projectile, just destroy it
        if(IsContinuousAttack && ContinuousProjectile != null)
        {
            ContinuousProjectile.OnRelease -= HandleContinuousProjectileWasReleased;
            ContinuousProjectile.DestroyProjectile(null, null, EntityTypes.Projectiles);
            ContinuousProjectile = null;
        }

        //if it's a burst attack stop burst removing all queue
        if(BurstCoroutine != null)
        {
            StopBurstAttack();
        }

    }

    private void HandleStunFinished()
    {
        this.UpdateEnemiesInRangeList();
    }

    /// <summary>
    /// Only weapons with a resettable config lose their reload and any running burst or beam when
    /// stunned.
    /// </summary>
    private void HandleUnitStunned()
    {
        if (!this.AttackConfig.Resettable)
        {
            return;
        }

        this.ResetAttackTimer();
        
        if (this.BurstCoroutine != null)
        {
            this.StopBurstAttack();
        }

        if (IsContinuousAttack && this.ContinuousProjectile != null)
        {
            this.ContinuousProjectile.OnRelease -= this.HandleContinuousProjectileWasReleased;
            this.ContinuousProjectile.DestroyProjectile(null, null, EntityTypes.Projectiles);
            this.ContinuousProjectile = null;
        }
        
    }

    /// <summary>
    /// Attack speed is a stat so that mods can change it. The config value is added as a permanent
    /// base mod, and ResetAttackTimer reads the combined value.
    /// </summary>
    private void SetupStatModSystem()
    {
        this.StatModSystem = new StatModSystem();

        StatModDefinition mod = new StatModDefinition();
        mod.Value = this.AttackConfig.AttackSpeed.AsFloat();
        mod.StatName = "AttackSpeed";
        mod.InfluenceType = StatModInfluenceType.Additional;
        mod.Type = StatModType.Permanent;

        this.StatModSystem.AddStatMod(mod, OriginDefinition.GetStandardUndefinedOrigin());

    }

    public void AddStatMod(StatModDefinition def)
    {
        this.StatModSystem.AddStatMod(def, OriginDefinition.GetStandardUndefinedOrigin());
    }

    public void RemoveStatMod(StatModDefinition def)
    {
        this.StatModSystem.RemoveStatMod(def);
    }
    
    
    private void HandlePlayerSideSwitched(Entity ignoredEntity, PlayerSlot ignoredOldSlot, PlayerSlot ignoredNewSlot)
    {
        this.UpdateEnemiesInRangeList();
    }

    public void HideMesh()
    {
        this.SetMeshVisibility(false);
    }

    public void ShowMesh()
    {
        this.SetMeshVisibility(true);
    }

    public void SetMeshVisibility(bool newState)
    {
        foreach (Transform child in this.transform)
        {
            child.gameObject.SetActive(newState);
        }
    }
    
    private void HandleEntityEnteredMinRange(Entity enteringEntity)
    {
        this.EntitiesInMinRange.Add(enteringEntity);
    }

    private void HandleEntityLeftMinRange(Entity leavingEntity)
    {
        // This calls HandleEntityEnteredRange, not HandleEntityLeftRange.
        HandleEntityEnteredRange(leavingEntity);
    }

    private void HandleEntityEnteredRange(Entity enteringEntity)
    {
        // In multiplayer only the master client builds the range lists. Other clients receive
        // their target through SyncCurrentTarget.
        if (GameManager.IsMultiplayer && !PhotonNetwork.isMasterClient)
        {
            return;    
        }
        
        // Minion-controlled weapons get their target only through MinionSetCurrentTarget, so range
        // events are ignored.
        if (MinionControlled)
        {
            return;
        }

        // Range callbacks can fire before Setup has finished creating the lists.
        if (!this.SetupFinished)
        {
            return;
        }

        bool isSelf = this.Model.EntityIsSelf(enteringEntity);
        bool contains = this.EntitiesInRange.Contains(enteringEntity);

        if (!isSelf && !contains)
        {
           
            bool entityHeldByPlayer = enteringEntity.Model.CurrentActionState == EntityActionState.HeldByPlayer;
            bool ownEntityHeldByPlayer = this.Model.CurrentActionState == EntityActionState.HeldByPlayer;

            // AttackTargetTypes is a bit mask of unit types. Any overlap with the entity's
            // UnitType accepts it.
            bool isUnitTypeRight = (this.AttackConfig.AttackTargetTypes & enteringEntity.Model.EntityConfig.UnitType) != 0;
            bool isAllowedTarget = WeaponConfig.GetIsAllowedFilterTarget(AttackConfig, enteringEntity);
            bool isEntityDestroyed = enteringEntity.Model.IsDestroyed;

            if (isUnitTypeRight &&
               !entityHeldByPlayer &&
               !ownEntityHeldByPlayer &&
               !enteringEntity.Model.IsGhost &&
               isAllowedTarget &&
               !isEntityDestroyed)               
            {
                this.AddEntityInRange(enteringEntity);
                // These subscriptions are undone in HandleEntityLeftRange and
                // HandleEntityInRangeKilled.
                enteringEntity.Model.OnDestroyed += this.HandleEntityInRangeKilled;
                enteringEntity.Model.OnCurrentHealthUpdated += this.HandleEntityHealthChanged;
            }
            
        }
    }
    
    
    private void HandleEntityLeftRange(Entity leavingEntity)
    {
        if (GameManager.IsMultiplayer && !PhotonNetwork.isMasterClient)
        {
            return;    
        }

        if (!this.SetupFinished)
        {
            return;
        }
        
        // The handlers are removed even when the entity was never added. Removing a delegate that
        // isn't subscribed has no effect.
        leavingEntity.Model.OnDestroyed -= this.HandleEntityInRangeKilled;
        leavingEntity.Model.OnCurrentHealthUpdated -= this.HandleEntityHealthChanged;
        this.RemoveEntityInRange(leavingEntity);
    }

    private void HandleEntityHealthChanged(Entity entity, float oldValue, float newValue, bool selfDamage)
    {
        //dumb hack for healing weapons that should be able to target full health entities
        //basically if own target becomes full health, switch to next target, so all healing atttacks can hit at once, but once they hit full health so they dont waste the effect single target
        if(this.AttackConfig.WeaponEffectDefinition.WeaponEffectType == WeaponEffectType.HealDamage)
        {
            // Only healing weapons react. Once their target reaches full health, they move on to
            // the next one.
            if(this.CurrentAttackTarget == null || this.CurrentAttackTarget.Model.HasMaxHealth)
            {
                UpdateEnemiesInRangeList();
            }
        }
    }

    public void AddEntityInRange(Entity entity)
    {
        this.EntitiesInRange.Add(entity);

        // Enemies are recomputed here only while there is no target. A nearer entity entering
        // later does not replace the current target until the next recompute.
        if (EnemiesInRange.Count == 0)
        {
            UpdateEnemiesInRangeList();
        }
    }

    public void RemoveEntityInRange(Entity entity)
    {
        this.EntitiesInRange.Remove(entity);

        //if we removed target, we redetermine target
        if (entity == this.CurrentAttackTarget)
        {
            UpdateEnemiesInRangeList();
        }
    }

    private void UpdateEnemiesInRangeList()
    {
        if (this.Model.IsDestroyed)
        {
            return;
        }

        // The old target is read before the list is rebuilt so a change can be detected
        // afterwards. That read may itself send a sync.
        Entity oldAttackTarget = this.CurrentAttackTarget;

        // A neutral owner clears its targets unless the config allows attacking while neutral.
        if (!this.AttackConfig.AttackWhenNeutral && this.Model.PlayerSlotBelongingTo == PlayerSlot.Neutral)
        {
            EnemiesInRange.Clear();
        }
        else
        {
            List<Entity> entitysWithinRange = WeaponConfig.GetWeaponTargetEntitiesFromListForEntity(
                    this.EntitiesInRange, this.Model.OwnEntity, this.AttackConfig);
            ListHelper.SortEntityListByShortestDistanceToTarget(entitysWithinRange, this.Model.OwnEntity);

            // The filtered list replaces the existing object instead of being copied into it.
            this.EnemiesInRange = entitysWithinRange;
        }

        // Comparing with the new target raises OnTargetChanged only on a real change. Reading
        // CurrentAttackTarget here also syncs the new target.
        if (oldAttackTarget != this.CurrentAttackTarget)
        {
            this.OnTargetChanged(this.CurrentAttackTarget);
        }
    }

    /// <summary>
    /// Only disallowing has an effect: a running burst is stopped and the attack animation is
    /// ended. Allowing again just lets the next ready check fire.
    /// </summary>
    private void HandleAttackingAllowedChanged(bool newAllowedState)
    {
        if (!newAllowedState)
        {
            if (this.BurstCoroutine != null)
            {
                this.StopCoroutine(this.BurstCoroutine);
                this.BurstCoroutine = null;
            }
            
            if (this.ControlAttackAnimation)
            {
                this.Model.FireOnStopAttackingSpecific();
            }
        }
    }
    
    /// <summary>
    /// this method is being called by GameManager
    /// </summary>
    public void UpdateAttack()
    {
        // A stunned unit does not advance its reload timer. It still rotates and lists targets,
        // and can fire if the timer has already run out.
        if (!this.Model.IsStunned)
        {
            this.UpdateTimeUntilAttack();
        }
        
        if (this.CurrentAttackTarget != null)
        {
            if (this.AttackReady && this.AttackingAllowed)
            {
                bool readyToFire = false;

                // Suicidal and ExitMinion attacks do not need the turret aimed at the target.
                if (this.IgnoreTurretRotation ||
                    this.TurretAlignedToTarget() ||
                    this.AttackConfig.AttackType == AttackType.Suicidal ||
                    this.AttackConfig.AttackType.HasFlag(AttackType.ExitMinion))
                {
                    readyToFire = true;
                }

                if (readyToFire)
                {
                    // The timer restarts before firing, so the next shot comes one AttackSpeed
                    // period after this one, even if the shot waits for an animation event.
                    this.ResetAttackTimer();
                    this.HandleReadyToShoot();
                }
            }
        }

        //cancel dash if target got destroyed
        if(IsDashAttack && CurrentAttackTarget == null && Model.GenericData.GetBool("ReadyForDash"))
        {
            Model.GenericData.SetBool("ReadyForDash", false);
        }

        // Entities inside the minimum range are removed from the target lists once per update,
        // from the end so removal doesn't shift the indices still to visit. They are not kept out
        // permanently: the enter callbacks can add them again.
        if (this.EntitiesInMinRange.Count > 0)
        {
            for (int i = this.EntitiesInMinRange.Count - 1; i >= 0; i--)
            {
                this.RemoveEntityInRange(this.EntitiesInMinRange[i]);
                this.EntitiesInMinRange.Remove(this.EntitiesInMinRange[i]);
            }
        }
    }

    public void UpdateTimeUntilAttack()
    {
        this.AttackStopwatch.UpdateTime();
    }

    private void ResetAttackTimer()
    {
        this.AttackStopwatch.Start(this.AttackSpeed.AsFloat());
    }

    private void SetupAttackTimerForFirstStrike()
    {
        this.AttackStopwatch.Start(AttackConfig.FirstStrikeAttackSpeed.AsFloat());
    }

    /// <summary>
    /// Determines if the attack radius of this Weapon is directed at the target. Returns true when a Target is in-range.
    /// </summary>
    private bool TurretAlignedToTarget()
    {
	    // Reaching this point with no target forces a recompute of the lists.
	    if (this.CurrentAttackTarget == null)
	    {
            Debug.LogWarning("CurrentAttackTarget is null! Fix it, Robin!");
            this.UpdateEnemiesInRangeList();
	        return false;
	    }
        
        Vector3 dirToTarget = this.CurrentAttackTarget.transform.position - this.transform.position;
        // The angle is measured against transform.up, so the turret's up axis counts as its firing
        // direction. AllowedAttackRadius is in degrees.
        float diffAngle = VectorHelper.SignedAngleBetween(dirToTarget, this.transform.up);
	    bool inRangeOfTarget = Mathf.Abs(diffAngle) < AllowedAttackRadius;

        return inRangeOfTarget;
	}

    public void SetLocalRotation(Vector3 newRot)
    {
        if (this.OverrideRotationTarget != null)
        {
            this.OverrideRotationTarget.localRotation = Quaternion.Euler(newRot);
        }
        else
        {
            this.transform.localRotation = Quaternion.Euler(newRot);
        }
    }
    
    public void LookAtTarget(Vector3 targetPos)
    {
        if (this.OverrideRotationTarget != null)
        {
            this.OverrideRotationTarget.LookAt(targetPos);
        }
        else
        {
            this.transform.LookAt(targetPos);
        }

    }


    private void HandleReadyToShoot()
    {
        // A dash only raises the ReadyForDash flag and remembers the target. The damage comes
        // later in FinishDash, when "OnDashTargetReached" arrives.
        if (IsDashAttack)
        {
            if (!Model.GenericData.GetBool("ReadyForDash"))
            {
                RegisterReadyForDash();
            }

            return;
        }

        this.Model.FireOnShooting(this, this.CurrentAttackTarget);
         
        // Bursts drive their own start and stop animation in Co_ShootBurst. Other attacks stop the
        // animation after AnimationLengthOverride seconds.
        if (ControlAttackAnimation && !IsBurstAttack)
        {
            this.Model.FireOnStartAttackingSpecific();
            
            StartCoroutine(Co_WaitBeforeStopAttackAnim());
            
        }
        
        // When this is set, the shot is triggered by HandleAnimatorShoot instead.
        if (!WaitWithAttackForAnimationEvent)
        {
            AttackCurrentTarget();
        }
    }

    private void RegisterReadyForDash()
    {
        Model.GenericData.SetBool("ReadyForDash", true);
        DashTarget = CurrentAttackTarget;
    }

    private void FinishDash()
    {
        Model.GenericData.SetBool("ReadyForDash", false);

        // DashTarget is captured when the dash starts, so damage goes to that entity even if the
        // current target has changed since.
        if(DashTarget != null)
        {
            DealMeleeDamage(DashTarget);
            DashTarget = null;
        }
    }


    /// <summary>
    /// Is called by the eventsystem after the subscribed attack animation has reached a certain point and the attack can be fired.
    /// </summary>
    /// <param name="handlerIndex">The index of handler that calls this event.</param>
    private void HandleAnimatorShoot(int handlerIndex)
    {
        // Several handlers on one model share this event, so only the one with a matching
        // WeaponIndex fires.
        if (handlerIndex == this.WeaponIndex && this.CurrentAttackTarget != null)
        {
            this.AttackCurrentTarget();
        }
    }

    private void AttackCurrentTarget()
    {
        OnAttacking(this.CurrentAttackTarget);

        if (this.AttackConfig.AttackType == AttackType.Suicidal)
        {
            // Setting health to 0 kills the unit. Area damage, if any, is expected to come through
            // the OnSuicideDamage event.
            this.Model.SetHealth(0, 0, true); //suicide deals no damage
            return;
        }
        else if (this.AttackConfig.AttackType.HasFlag(AttackType.ExitMinion))
        {
            this.Model.FireOnMinionExit();
            return;
        }
        else if (this.IsRangedAttack && this.AttackPrefabs != null && this.AttackPrefabs.Length > 0)
        {
            // Restarting at 0 makes every volley walk through the prefabs in order from the first
            // one.
            CurrentProctileNumber = 0;

            // Spawn positions are indexed with the same index as prefabs, so there must be at
            // least as many positions as prefabs.
            if (this.AttackSpawnPositions.Length < this.AttackPrefabs.Length)
            {
                Debug.LogError(LOG_TAG + ": Less SpawnPositions than AttackPrefabs!");
                return;
            }

            if (AttackPrefabs.Length > 1)
            {
                if (IsBurstAttack)
                {
                    // Passing Length - 1 yields exactly one shot per prefab, because ShootBurst
                    // fires projectileCount + 1 shots.
                    ShootBurst(AttackPrefabs.Length - 1, BurstFrequenz);

                }
                else // Shot all at the same time if not a burst 
                {
                    for (int i = 0; i < AttackPrefabs.Length; i++)
                    {
                        ShootProjectile();
                    }
                }
            }
            else
            {
                ShootProjectile();
            }

        }

        // This check is separate, not an else-if, so an attack flagged both ranged and melee does
        // both.
        if (this.IsMeleeAttack)
        {
            this.DealMeleeDamage();
        }
    }

    private void DealMeleeDamage(Entity overrideTarget = null)
    {
        Entity target = overrideTarget != null ? overrideTarget : CurrentAttackTarget;

        // Melee prefabs are spawned at the target as visuals. Their return value is ignored.
        for (int i = 0; i < AttackPrefabs.Length; i++)
        {
            GetInstantiatedPrefab(AttackPrefabs[i], target.transform.position, Quaternion.identity);
        }

        IDamageHandler meleeDamageHandler = DamageHandlerBase.GetDamageHandlerForDamageDef(DamageDefinition);

        meleeDamageHandler.Setup(
            this.Model.OwnEntity,
            this.Model.PlayerSlotBelongingTo,
            target.Model.PlayerSlotBelongingTo,
            DamageDefinition,
            null,
            null);

        meleeDamageHandler.DealDamage(DealDamageConfig.GetSimpleConfig(target));
        this.OnDealtMeleeDamage();
        this.Model.FireDealtMeleeDamage(this, target);
    }

    /// <summary>
    /// Fires [projectile count + 1] Projectiles, spaced apart by the burst frequency
    /// </summary>
    /// <param name="projectileCount">Projectile count.</param>
    private void ShootBurst(int projectileCount, float burstFrequenz)
    {
        List<float> shotIntervals = new List<float>();

        for(int i = 0; i <= projectileCount; i++)
        {
            shotIntervals.Add(i * burstFrequenz);
        }
        
        BurstCoroutine = StartCoroutine(Co_ShootBurst(shotIntervals));
      
    }

    /// <summary>
    /// This is timed with a Stopwatch fed by frame time instead of WaitForSeconds. At most one shot
    /// fires per frame, so with a short interval the shots can fall behind schedule.
    /// </summary>
    IEnumerator Co_ShootBurst(List<float> shotIntervals)
    {
        if (ControlAttackAnimation)
        {
            HandleBurstStart();
        }

        Stopwatch intervalWatch = new Stopwatch(); //Use this as a stopwatch that uses deltatime (important for lan play)

        // The last interval is the longest, because the intervals are i * burstFrequenz in
        // ascending order.
        float totalWaitTime = shotIntervals.LastElement();
        intervalWatch.Start(totalWaitTime);

        while (shotIntervals.Count > 0) 
        {
            intervalWatch.UpdateTime();

            // Each entry is an offset from the start of the burst, not from the previous shot. The
            // first entry is 0, so the first shot fires on the first frame.
            if (shotIntervals[0] <= intervalWatch.TimePassedSinceStart)
            {
                shotIntervals.RemoveAt(0);
                ShootProjectile();
            }
            yield return 0;
        }

        HandleEndOfBurstAttack();
        
    }

    private void HandleEndOfBurstAttack()
    {
        if (ControlAttackAnimation)
        {
            HandleBurstFinished();
        }
        BurstCoroutine = null;
    }

    /// <summary>
    /// HandleEndOfBurstAttack always runs, so the stop animation is sent even if the coroutine had
    /// already ended.
    /// </summary>
    private void StopBurstAttack()
    {
        if (this.BurstCoroutine != null)
        {
            this.StopCoroutine(BurstCoroutine);
        }
        this.HandleEndOfBurstAttack();
    }

    private void HandleBurstStart()
    {
        Model.FireOnStartAttackingSpecific();
    }

    private void HandleBurstFinished()
    {
        Model.FireOnStopAttackingSpecific();
    }

    private void ShootProjectile()
    {
        if (this.CurrentAttackTarget == null)
        {
            return;
        }

        // A continuous attack keeps a single beam alive. Later shots only apply more damage to the
        // existing beam instead of spawning new ones.
        if (IsContinuousAttack)
        {
            if (ContinuousProjectile != null)
            {
                ContinuousProjectile.ApplyContinuousDamage();
            }
            else
            {
                OnProjectileFired(CurrentProctileNumber);

                GameObject projectileObject = CreateProjectileObject();
                if (projectileObject == null)
                {
                    return;
                }
                ContinuousProjectile = projectileObject.GetComponent<ContinuousProjectile>();
                ContinuousProjectile.AdditionalSetupForContinuous(AttackSpawnPositions[0].gameObject, gameObject, AttackConfig.AttackType);
                ContinuousProjectile.OnRelease += HandleContinuousProjectileWasReleased;

                ContinuousProjectile.ApplyContinuousDamage();
            }
        }
        else
        {
            OnProjectileFired(CurrentProctileNumber);
            CreateProjectileObject();
        }
    }

    /// <summary>
    /// The pool released the beam, so the reference is dropped and the next shot creates a new one.
    /// </summary>
    private void HandleContinuousProjectileWasReleased(IPoolable ignoredObj)
    {
        this.ContinuousProjectile.OnRelease -= this.HandleContinuousProjectileWasReleased;
        this.ContinuousProjectile = null;
    }

    IEnumerator Co_WaitBeforeStopAttackAnim()
    {
        yield return new WaitForSeconds(this.AnimationLengthOverride);
        this.Model.FireOnStopAttackingSpecific();
    }

    private GameObject CreateProjectileObject()
    {
        GameObject rightPrefab = this.AttackPrefabs[CurrentProctileNumber];
        Vector3 rightSpawnPos = this.AttackSpawnPositions[CurrentProctileNumber].position;

        ProjectileBase projectile = GetInstantiatedPrefab(rightPrefab, rightSpawnPos, Quaternion.identity);

        if (projectile != null)
        {
            // This relies on WeaponEffectDefinition being a value type, so dividing EffectValue
            // changes only this projectile's copy and not the config.
            var weaponEffectDef = this.AttackConfig.WeaponEffectDefinition; //copy
            // Total damage is spread over all prefabs of the attack. For example, an EffectValue
            // of 30 with 3 prefabs gives each projectile 10.
            weaponEffectDef.EffectValue /= this.AttackPrefabs.Length; // split damage between all projectiles of this attack
            projectile.Initialize(this.Model.OwnEntity, this.CurrentAttackTarget, this.Model.PlayerSlotBelongingTo, weaponEffectDef, this);
        }

        // With a single prefab the index stays at 0. With several, each shot moves to the next
        // prefab and spawn position. AttackCurrentTarget resets it to 0 before every volley.
        if (AttackPrefabs.Length > 1)
        {
            // Switch to the next trigger position.
            CurrentProctileNumber++;
        }

        // Returns null when GetInstantiatedPrefab returned null.
        return projectile != null ? projectile.GetRootObject() : null;
    }

    private ProjectileBase GetInstantiatedPrefab(GameObject prefab, Vector3 spawnPos, Quaternion spawnRot)
    {
        IPoolable prefabPoolable = prefab.GetComponentWithInterface<IPoolable>();

        if (prefabPoolable == null)
        {
            Debug.LogWarning("AttackHandler: Unable to find poolable component on given prefab: " + prefab.name);
            return null;
        }

        IPoolable instantiatedPrefab = AssetProvider.Instance.GetAsset(prefabPoolable);
        GameObject prefabRootObj = instantiatedPrefab.GetRootObject();
        prefabRootObj.transform.position = spawnPos;
        prefabRootObj.transform.rotation = spawnRot;

        return instantiatedPrefab as ProjectileBase;
    }
    
    private void HandleEntityInRangeKilled(Entity entity)
    {
        entity.Model.OnDestroyed -= this.HandleEntityInRangeKilled;
        entity.Model.OnCurrentHealthUpdated -= this.HandleEntityHealthChanged;

        if (this.BurstCoroutine != null)
        {
            this.StopBurstAttack();
        }

        this.RemoveEntityInRange(entity);
    }

    /// <summary>
    /// Let the Entity that this AttackHandler belongs to explode. The entity deals the damage of its weapon effect to every enemy around its position.
    /// </summary>
    public void HandleSuicideDamage()
    {
        // A unit that is still deploying does not explode.
        if (this.Model.CurrentActionState == EntityActionState.Deploying)
        {
            return;
        }

        AreaDamageHandler dmgHandler = new AreaDamageHandler();
        // AttackPrefabs[0] is required here, so a suicidal weapon needs at least one prefab.
        dmgHandler.Setup(this.Model.OwnEntity, this.Model.PlayerSlotBelongingTo, Player.GetEnemySlotForSlot(this.Model.PlayerSlotBelongingTo), DamageDefinition, AttackPrefabs[0], null);
        dmgHandler.DamageAllEnemyEntitiesAtLocation(transform.position);
    }
    
    /// <summary>
    /// Called via the minion system, this sets a new target directly.
    /// </summary>
    public void MinionSetCurrentTarget(Entity newTarget)
    {
        if (!this.MinionControlled)
        {
            return;
        }
        
        // For minion-controlled weapons the given target replaces all entities in range, and null
        // clears them.
        this.EntitiesInRange.Clear();

        if (newTarget != null)
        {
            this.EntitiesInRange.Add(newTarget);
        }

        this.UpdateEnemiesInRangeList();
    }
    
    /// <summary>
    /// Call to determine target on host and sync it to every other player.
    /// </summary>
    private void SyncTarget(Entity entity)
    {
        this.Model.OwnEntity.SyncAttackHandlerTarget(
            this,
            entity);
    }

    /// <summary>
    /// Function used to sync target sync by other player than host.
    /// Does not call the on change, because the change is called from the host.
    /// </summary>
    /// <param name="newEntityTarget"></param>
    public void SyncCurrentTarget(Entity newEntityTarget)
    {
        // A client applies the host's target directly and does not re-sort. It only re-subscribes
        // to death and health events for that one entity.
        if (this.CurrentAttackTarget == newEntityTarget)
        {
            return;
        }
        
        if (this.CurrentAttackTarget != null)
        {
            this.CurrentAttackTarget.Model.OnDestroyed -= this.HandleEntityInRangeKilled;
            this.CurrentAttackTarget.Model.OnCurrentHealthUpdated -= this.HandleEntityHealthChanged;
        }
        
        // Clearing the list and adding only the synced entity keeps EnemiesInRange[0] equal to the
        // host's choice.
        this.EnemiesInRange.Clear();

        if (newEntityTarget != null)
        {
            this.EnemiesInRange.Add(newEntityTarget);
            this.OnTargetChanged(newEntityTarget);
            newEntityTarget.Model.OnDestroyed += this.HandleEntityInRangeKilled;
            newEntityTarget.Model.OnCurrentHealthUpdated += this.HandleEntityHealthChanged;
        }
        else
        {
            this.OnTargetChanged(null);
        }
    }

     


}
