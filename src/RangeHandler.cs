/*
 * Tracks which entities lie within one or more registered radii around the owner and tells
 * registered recipients when an entity enters or leaves their targeting space. Candidates come
 * either from a trigger collider relay or, in AllEntities mode, from level events that feed an
 * internal list; both paths test candidates with the same condition checker built from
 * TrackBehaviours. A TimedUpdater drives UpdateDistances, which combines squared distance, arc, a
 * visibility raycast and a landmark raycast per recipient and fires enter or leave callbacks only
 * on changes. Setup must run before RegisterRange or any update, because it creates every map and
 * the checker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RangeHandler : MonoBehaviour
{
    /// <summary>
    /// Each value maps to one condition in AddTrackCondition; None accepts every entity.
    /// </summary>
    public enum TrackBehaviourType
    {
        None,
        EntityIsNotSelf,
        EntityNotAlreadyTracked,
        EntityHasMatchingUnitType,
        EntityNotHeldByPlayer,
        EntityIsAllowedFilterTarget,
        EntityIsWeaponTarget,
        EntityIsNotDead,
        EntityIsEnemy,
        EntityIsFriend,
        EnemyIsGroundUnit,
        EnemyNotSpell,
        EntitiyNotHidden
    }


    /// <summary>
    /// Selects where candidates come from: level-wide events feeding an internal list, or the
    /// collider relay's own list.
    /// </summary>
    public enum RangeTrackType
    {
        AllEntities,
        ByCollider
    }


    /// <summary>
    /// Required in ByCollider mode; when it is null, Setup logs a warning and switches TrackType to
    /// AllEntities.
    /// </summary>
    [SerializeField] Triggerable2DColliderRelay ColliderRelay;

    public RangeTrackType TrackType = RangeTrackType.ByCollider;

    /// <summary>
    /// Hysteresis added to the squared range threshold only while an entity is already in range, so
    /// an entity has to move further out to leave than to enter; it is measured in squared distance
    /// units.
    /// </summary>
    public float OffsetBeforeRegisteringUnitLeftRange = 0.0f;
    /// <summary>
    /// Default conditions read once by Setup; editing this list afterwards has no effect, though
    /// AddTrackCondition can still add conditions.
    /// </summary>
    public List<TrackBehaviourType> TrackBehaviours = new List<TrackBehaviourType>()
    {
        TrackBehaviourType.EntityIsNotSelf,
        TrackBehaviourType.EntityNotAlreadyTracked,
        TrackBehaviourType.EntityHasMatchingUnitType,
        TrackBehaviourType.EntityNotHeldByPlayer,
        TrackBehaviourType.EntityIsAllowedFilterTarget,
        TrackBehaviourType.EntityIsWeaponTarget,
        TrackBehaviourType.EntityIsNotDead,
        TrackBehaviourType.EntitiyNotHidden
    };

    /// <summary>
    /// Entities walked by updates and Destroy: the relay's list in ByCollider mode, otherwise the
    /// internal list, which Setup creates only in AllEntities mode.
    /// </summary>
    List<Entity> TrackedEntities
    {
        get
        {
            switch (TrackType)
            {
                case RangeTrackType.ByCollider:
                    return ColliderRelay.TrackedEntities;
                case RangeTrackType.AllEntities:
                    return _internalTrackList;
                default:
                    return _internalTrackList;
            }
        }
    }

    List<Entity> _internalTrackList;

    EntityModel Model;

    List<RangeTrackRecipientInfo> RangeTrackRecipients;
    /// <summary>
    /// Several recipients can share one radius key, and each key is tested once per entity per
    /// update.
    /// </summary>
    MultiValueDictionary<float, RangeTrackRecipientInfo> RangeToTrackRecipientMapping;

    /// <summary>
    /// Per entity and radius, whether the last update found the entity inside; this decides whether
    /// the hysteresis offset applies.
    /// </summary>
    MultiKeyDictionary<Entity, float, bool> EntityIsInRangeTracker;
    /// <summary>
    /// Last squared distance per tracked entity, read on removal to decide which radii may still
    /// hold it.
    /// </summary>
    Dictionary<Entity, float> CalculatedDistancesToEntities;
    /// <summary>
    /// Arc, visibility and landmark flags are recomputed on every update, while the shooting-space
    /// flags keep the last reported state so callbacks fire only on transitions.
    /// </summary>
    MultiKeyDictionary<Entity, RangeTrackRecipientInfo, bool> EntityIsInRecipientArcSpace;
    MultiKeyDictionary<Entity, RangeTrackRecipientInfo, bool> EntityIsInRecipientShootingSpace;
    MultiKeyDictionary<Entity, RangeTrackRecipientInfo, bool> EntityIsVisibleForRecipient;
    MultiKeyDictionary<Entity, RangeTrackRecipientInfo, bool> EntityNotBlockedByLandmarkForRecipient;

    /// <summary>
    /// Largest radius registered so far; it sets the collider radius in ByCollider mode and only
    /// ever grows.
    /// </summary>
    float MaxRegisteredRange = 0.0f;

    TimedUpdater Updater;

    ConditionChecker<Entity, Entity> TrackUnitConditionChecker;

    /// <summary>
    /// One-entry raycast cache, cleared at the start of each update, so the visibility and landmark
    /// tests for all recipients share a single raycast per entity.
    /// </summary>
    Entity LastRaycastTarget = null;
    List<int> LastRaycastResult = null;
    /// <summary>
    /// Handle for the frame-by-frame scan of entities that were present before the owner was
    /// dropped, kept so that destruction can stop it.
    /// </summary>
    Coroutine GetAlreadyPlacedEntitiesCoroutine = null;

    /// <summary>
    /// Must be called once before use: it creates all maps, builds the condition checker, wires the
    /// candidate source and starts the timed updater.
    /// </summary>
    public void Setup(EntityModel model)
    {
        Model = model;

        RangeTrackRecipients = new List<RangeTrackRecipientInfo>();
        RangeToTrackRecipientMapping = new MultiValueDictionary<float, RangeTrackRecipientInfo>();
        CalculatedDistancesToEntities = new Dictionary<Entity, float>();
        EntityIsInRangeTracker = new MultiKeyDictionary<Entity, float, bool>();
        EntityIsInRecipientArcSpace = new MultiKeyDictionary<Entity, RangeTrackRecipientInfo, bool>();
        EntityIsInRecipientShootingSpace = new MultiKeyDictionary<Entity, RangeTrackRecipientInfo, bool>();
        EntityIsVisibleForRecipient = new MultiKeyDictionary<Entity, RangeTrackRecipientInfo, bool>();
        EntityNotBlockedByLandmarkForRecipient = new MultiKeyDictionary<Entity, RangeTrackRecipientInfo, bool>();
        MaxRegisteredRange = 0.0f;

        TrackUnitConditionChecker = new ConditionChecker<Entity, Entity>();

        // The checker is built before the relay receives its test delegate, so the first collider
        // contact is already evaluated against the full condition list.
        SetupTrackUnitConditionChecker();

        if (TrackType == RangeTrackType.ByCollider && ColliderRelay == null)
        {
            Debug.LogWarning("RangeCollider: TrackType->ByCollider requires a range-collider, which is missing on: " + Model.OwnEntity.EntityId + "!");
            TrackType = RangeTrackType.AllEntities;
        }

        switch (TrackType)
        {
            case RangeTrackType.ByCollider:
                ColliderRelay.EntityTrackingTestDelegate = TestIfEntityShouldBeTracked;
                ColliderRelay.OnEntityAddedToTrackList += HandleEntityAddedToTrackList;
                ColliderRelay.OnEntityRemovedFromTrackList += HandleEntityRemovedFromTrackList;

                // MaxRegisteredRange is 0 here, so the collider starts with zero radius until
                // RegisterRange enlarges it.
                SetColliderRadius(MaxRegisteredRange);
                break;
            case RangeTrackType.AllEntities:
                _internalTrackList = new List<Entity>();
                Level.Instance.OnEntityCreated += HandleEntityEntersPlayfield;
                Level.Instance.OnEntityRemovedFromPlay += HandleEntityLeavesPlayfield;
                Level.Instance.OnEntityRevived += HandleEntityRevived;
                Level.Instance.OnEntityHideStateChanged += HandleEntityHideStateChanged;
                // Entities already in play when the owner is dropped raise no creation event, so
                // they are scanned once on drop.
                Model.OnEntityDropped += CheckAlreadyPlacedEntities;
                break;
            default:
                break;
        }

        Updater = new TimedUpdater();
        // Minions hand UnityRandom to the updater, and all other entities hand SeededRandom.
        TimedUpdater.RNGType rngType = TimedUpdater.RNGType.SeededRandom;
        if (Model.GenericData.GetBool("IsMinion"))
        {
            rngType = TimedUpdater.RNGType.UnityRandom;
        }

        // Primary weapons with an attack range of 2 or less use the melee interval; a missing
        // config dictionary or missing primary weapon falls through to the general interval.
        if (model.EntityConfig.WeaponConfigs != null && model.EntityConfig.WeaponConfigs.ContainsKey(WeaponType.Primary) && model.EntityConfig.WeaponConfigs[WeaponType.Primary].AttackRange <= 2)
        {
            Updater.Setup(GlobalAppData.instance.globalVariableDictionary.GetMeleeUnitRangeHandlerUpdateTime(), TimedUpdate, rngType);
        }
        else
        {
            Updater.Setup(GlobalAppData.instance.globalVariableDictionary.GetUnitRangeHandlerUpdateTime(), TimedUpdate, rngType);
        }
    }

    /// <summary>
    /// Hiding is treated as leaving play and unhiding as entering, which runs the track conditions
    /// again.
    /// </summary>
    void HandleEntityHideStateChanged(Entity entityWithNewHideState)
    {
        if (entityWithNewHideState.Model.GenericData.GetBool("Hidden"))
        {
            HandleEntityLeavesPlayfield(entityWithNewHideState);
        }
        else
        {
            HandleEntityEntersPlayfield(entityWithNewHideState,null);
        }
    }

    /// <summary>
    /// Unsubscribes itself first, so the scan happens only on the first drop; it copies the level
    /// list so that entities added or removed during the scan do not change its iteration.
    /// </summary>
    void CheckAlreadyPlacedEntities()
    {
        Model.OnEntityDropped -= CheckAlreadyPlacedEntities;
        List<Entity> entitiesOnField = new List<Entity>();
        Level.Instance.EntitiesInPlay.ForEach(x => entitiesOnField.Add(x));
            
        GetAlreadyPlacedEntitiesCoroutine = MisaLio.Base.CoroutineManager.Instance.RunCoroutine(Co_CheckAlreadyPlacedEntities(entitiesOnField));
    }

    /// <summary>
    /// Adds one entity per frame to spread out the condition tests, skipping null entries in the
    /// snapshot.
    /// </summary>
    IEnumerator Co_CheckAlreadyPlacedEntities(List<Entity> entitiesOnField)
    {
        // Stops the scan if the owner is destroyed before it finishes.
        Model.OnDestroyed += self =>
        {
            if (GetAlreadyPlacedEntitiesCoroutine != null)
            {
                MisaLio.Base.CoroutineManager.Instance.StopCoroutine(GetAlreadyPlacedEntitiesCoroutine);
                GetAlreadyPlacedEntitiesCoroutine = null;
            }
        };

        for (int i = 0; i < entitiesOnField.Count; i++)
        {
            Entity curEntity = entitiesOnField[i];
            if (curEntity == null)
            {
                continue;
            }

            HandleEntityEntersPlayfield(curEntity,null);
            yield return null;
        }
    }

    /// <summary>
    /// Adds an entity to the internal list only if it is not hidden and passes the track
    /// conditions, and the Contains check keeps duplicates out. ignoredMaster is unused; the
    /// parameter exists so the method matches OnEntityCreated.
    /// </summary>
    void HandleEntityEntersPlayfield(Entity newEntity, Entity ignoredMaster)
    {
        if (newEntity == null)
        {
            Debug.LogError("Trying to add an entity that is already destroyed!");
            return;
        }

        if(newEntity.Model.GenericData.GetBool("Hidden")) {
            return;
        }

        bool shouldBeTracked = TestIfEntityShouldBeTracked(newEntity);

        if (shouldBeTracked && !_internalTrackList.Contains(newEntity))
        {
            _internalTrackList.Add(newEntity);
            // The destruction subscription removes the entity from tracking even when no level
            // removal event arrives.
            newEntity.Model.OnDestroyed += HandleEntityLeavesPlayfield;
            HandleEntityAddedToTrackList(newEntity);
        }
    }

    void HandleEntityRevived(Entity revivedEntity)
    {
        HandleEntityEntersPlayfield(revivedEntity, null);
    }
    /// <summary>
    /// Reached from level removal, from hiding and from the entity's own destruction; it
    /// unsubscribes first, and only entities in the internal list trigger leave handling.
    /// </summary>
    void HandleEntityLeavesPlayfield(Entity removedEntity)
    {
        removedEntity.Model.OnDestroyed -= HandleEntityLeavesPlayfield;

        bool containsEntity = _internalTrackList.Contains(removedEntity);

        if (containsEntity)
        {
            // Leave callbacks run while the entity's cached state still exists; the entity is
            // removed from the list afterwards.
            HandleEntityRemovedFromTrackList(removedEntity);
            _internalTrackList.Remove(removedEntity);
        }
    }

    void Update()
    {
        // Does nothing until Setup has created the updater.
        if (Updater == null)
            return;

        Updater.Update();
    }

    void TimedUpdate()
    {
        UpdateDistances();
    }

    /// <summary>
    /// Unsubscribes from every source whatever the mode, because removing a handler that was never
    /// added to a C# event has no effect. It neither clears the tracked state nor calls leave
    /// callbacks.
    /// </summary>
    public void Destroy()
    {
        if (Updater != null)
        {
            Updater.Destroy();
        }

        if (ColliderRelay != null)
        {
            ColliderRelay.OnEntityAddedToTrackList -= HandleEntityAddedToTrackList;
            ColliderRelay.OnEntityRemovedFromTrackList -= HandleEntityRemovedFromTrackList;
        }

        Level.Instance.OnEntityCreated -= HandleEntityEntersPlayfield;
        Level.Instance.OnEntityRemovedFromPlay -= HandleEntityLeavesPlayfield;
        Level.Instance.OnEntityRevived -= HandleEntityRevived;
        Level.Instance.OnEntityHideStateChanged -= HandleEntityHideStateChanged;

        // Reads TrackedEntities, so in ByCollider mode this walks the relay's list.
        foreach (var item in TrackedEntities)
        {
            item.Model.OnDestroyed -= HandleEntityLeavesPlayfield;
        }
    }

    #region BehaviourConditions

    /// <summary>
    /// Builds the checker from TrackBehaviours in list order.
    /// </summary>
    void SetupTrackUnitConditionChecker()
    {
        TrackUnitConditionChecker.Setup();
        foreach (TrackBehaviourType trackBehaviour in TrackBehaviours)
        {
            AddTrackCondition(trackBehaviour);
        }
    }

    /// <summary>
    /// Public so callers can add conditions after Setup; each condition receives the candidate
    /// first and the owner second, and is stored under the enum name.
    /// </summary>
    public void AddTrackCondition(TrackBehaviourType trackType)
    {
        ConditionChecker<Entity, Entity>.ConditionCheckDelegate condition = null;

        switch (trackType)
        {
            case TrackBehaviourType.None:
                condition = (otherEntity, ownEntity) => { return true; };
                break;

            case TrackBehaviourType.EntityIsNotSelf:
                condition = (otherEntity, ownEntity) => { return !ownEntity.Model.EntityIsSelf(otherEntity); };
                break;

            case TrackBehaviourType.EntityNotAlreadyTracked:
                // Reads TrackedEntities at evaluation time, so it rejects entities that the active
                // source already holds.
                condition = (otherEntity, ownEntity) => { return !TrackedEntities.Contains(otherEntity); };
                break;

            case TrackBehaviourType.EntityHasMatchingUnitType:
                // Passes when the candidate's unit type shares at least one bit with the owner's
                // merged weapon types.
                condition = (otherEntity, ownEntity) => { return (otherEntity.Model.EntityConfig.UnitType & ownEntity.Model.EntityConfig.MergedWeaponTypes) != 0; };
                break;

            case TrackBehaviourType.EntityNotHeldByPlayer:
                condition = (otherEntity, ownEntity) => { return otherEntity.Model.CurrentActionState != EntityActionState.HeldByPlayer; };
                break;

            case TrackBehaviourType.EntityIsAllowedFilterTarget:
                condition = (otherEntity, ownEntity) =>
                {
                    WeaponConfig ownWeaponConfig = ownEntity.Model.EntityConfig.WeaponConfigs.GetValueOrNull(WeaponType.Primary);
                    return WeaponConfig.GetIsAllowedFilterTarget(ownWeaponConfig, otherEntity);
                };
                break;

            case TrackBehaviourType.EntityIsWeaponTarget:
                condition = (otherEntity, ownEntity) =>
                {
                    return WeaponConfig.EntityIsWeaponTargetOfEntity(ownEntity.Model.OwnEntity, otherEntity, ownEntity.Model.EntityConfig.WeaponTargetType);
                };
                break;

            case TrackBehaviourType.EntityIsNotDead:
                condition = (otherEntity, ownEntity) => { return !otherEntity.Model.IsDestroyed; };
                break;

            case TrackBehaviourType.EntityIsEnemy:
                condition = (otherEntity, ownEntity) => { return otherEntity.Model.PlayerSlotBelongingTo != ownEntity.Model.PlayerSlotBelongingTo; };
                break;

            case TrackBehaviourType.EntityIsFriend:
                condition = (otherEntity, ownEntity) => { return otherEntity.Model.PlayerSlotBelongingTo == ownEntity.Model.PlayerSlotBelongingTo; };
                break;

            case TrackBehaviourType.EnemyIsGroundUnit:
                condition = (otherEntity, ownEntity) =>
                {
                    // Accepts both the Ground and the Building unit type.
                    bool isGroundOrBuilding = otherEntity.Model.EntityConfig.UnitType == UnitType.Ground;
                    isGroundOrBuilding |= otherEntity.Model.EntityConfig.UnitType == UnitType.Building;
                    return isGroundOrBuilding;
                };
                break;
            case TrackBehaviourType.EnemyNotSpell:
                condition = (otherEntity, ownEntity) => { return otherEntity.Model.EntityConfig.EntityType != EntityType.Spell; };
                break;
            case TrackBehaviourType.EntitiyNotHidden:
                condition = (otherEntity, ownEntity) =>
                {
                    return !otherEntity.Model.GenericData.GetBool("Hidden");
                };
                break;
            default:
                Debug.LogWarning("RangeHandler: Unhandled TrackBehaviourType: " + trackType);
                // An unknown type gets a condition that always returns false.
                condition = (otherEntity, ownEntity) => { return false; };
                break;
        }

        TrackUnitConditionChecker.AddCondition(trackType.ToString(), condition);
    }

    /// <summary>
    /// Null entities are rejected before the checker is consulted; otherwise the checker's verdict
    /// for this candidate and the owner is returned.
    /// </summary>
    bool TestIfEntityShouldBeTracked(Entity entity)
    {
        if (entity == null)
        {
            return false;
        }

        bool passesTrackConditions = TrackUnitConditionChecker.Evaluate(entity, Model.OwnEntity);

        if (!passesTrackConditions)
        {
            return false;
        }

        return true;
    }

    #endregion

    #region Range Behaviour

    /// <summary>
    /// For each tracked entity and each registered radius, works out whether the entity is inside;
    /// then, for every recipient of that radius, combines the arc, visibility and landmark checks
    /// and fires enter or leave only when the combined result differs from the stored
    /// shooting-space flag.
    /// </summary>
    void UpdateDistances()
    {
        // Clears the raycast cache so results from positions of the previous update are not
        // reused.
        ResetLastRaycastResults();
        foreach (Entity trackedEntity in TrackedEntities)
        {
            float squaredDist = GetSquaredDistanceToEntity(trackedEntity);

            CalculatedDistancesToEntities[trackedEntity] = squaredDist;

            foreach (float registeredRange in RangeToTrackRecipientMapping.Keys)
            {
                // The entity's size extends the radius before squaring. For example, radius 3 and
                // size 0.5 give 12.25, so with an offset of 1 an entity that is already inside
                // stays inside until its squared distance exceeds 13.25.
                float rangeWithEntitySizeConsidered = GetSquared(registeredRange + trackedEntity.Model.EntityConfig.Size);
                bool wasInRange = EntityIsInRangeTracker[trackedEntity][registeredRange];
                float offset = wasInRange ? OffsetBeforeRegisteringUnitLeftRange : 0f;
                bool isInRange = squaredDist <= rangeWithEntitySizeConsidered + offset;

                EntityIsInRangeTracker[trackedEntity][registeredRange] = isInRange;

                List<RangeTrackRecipientInfo> recipientsWithThisRange = RangeToTrackRecipientMapping[registeredRange];

                foreach (RangeTrackRecipientInfo curRecipient in recipientsWithThisRange)
                {
                    // Arc, visibility and landmark tests run only for entities inside the radius,
                    // so distant entities cost no raycast.
                    if (isInRange)
                    {
                        //check if range recipient has an common limited range
                        if (curRecipient.HasLimitedArc)
                        {
                            EntityIsInRecipientArcSpace[trackedEntity][curRecipient] = TestIfEntitiyIsInArcOfRecipient(trackedEntity, curRecipient);
                        }
                        else
                        {
                            EntityIsInRecipientArcSpace[trackedEntity][curRecipient] = true;
                        }

                        if (curRecipient.TestForVisibility)
                        {
                            bool isBlockedByVisBlocker = TestEntityBlockedByLayersForRecipient("VisBlocker", trackedEntity, curRecipient);
                            EntityIsVisibleForRecipient[trackedEntity][curRecipient] = !isBlockedByVisBlocker;
                        }
                        else
                        {
                            EntityIsVisibleForRecipient[trackedEntity][curRecipient] = true;
                        }

                        if (curRecipient.TestForAggroblock)
                        {
                            // A hit on either landmark layer along the ray counts as blocked.
                            bool isBlockedByLandmark = TestEntityBlockedByLayersForRecipient(new List<string> { "LandmarkHole", "LandmarkWall" }, trackedEntity, curRecipient);
                            EntityNotBlockedByLandmarkForRecipient[trackedEntity][curRecipient] = !isBlockedByLandmark;
                        }
                        else
                        {
                            EntityNotBlockedByLandmarkForRecipient[trackedEntity][curRecipient] = true;
                        }
                    }
                    else
                    {
                        // Outside the radius, all per-recipient flags are forced to false.
                        EntityIsInRecipientArcSpace[trackedEntity][curRecipient] = false;
                        EntityIsVisibleForRecipient[trackedEntity][curRecipient] = false;
                        EntityNotBlockedByLandmarkForRecipient[trackedEntity][curRecipient] = false;
                    }

                    bool isInTargetingSpace = EntityIsInRangeTracker[trackedEntity][registeredRange] && EntityIsInRecipientArcSpace[trackedEntity][curRecipient]
                        && EntityIsVisibleForRecipient[trackedEntity][curRecipient]
                        && EntityNotBlockedByLandmarkForRecipient[trackedEntity][curRecipient];

                    // Callbacks fire on transitions only, so an entity that stays inside across
                    // updates triggers enter once.
                    if (isInTargetingSpace)
                    {
                        if (!EntityIsInRecipientShootingSpace[trackedEntity][curRecipient])
                        {
                            EntityIsInRecipientShootingSpace[trackedEntity][curRecipient] = true;
                            curRecipient.OnEnterRangeCallback(trackedEntity);
                        }
                    }
                    else
                    {
                        if (EntityIsInRecipientShootingSpace[trackedEntity][curRecipient])
                        {
                            EntityIsInRecipientShootingSpace[trackedEntity][curRecipient] = false;
                            curRecipient.OnLeaveRangeCallback(trackedEntity);
                        }
                    }
                }
            }
        }
    }

    void ResetLastRaycastResults()
    {
        LastRaycastTarget = null;
        LastRaycastResult = null;
    }

    /// <summary>
    /// Convenience overload that wraps a single layer name in a list.
    /// </summary>
    bool TestEntityBlockedByLayersForRecipient(string layername, Entity entity, RangeTrackRecipientInfo recipient)
    {
        List<string> layernames = new List<string>();
        layernames.Add(layername);
        return TestEntityBlockedByLayersForRecipient(layernames, entity, recipient);
    }

    /// <summary>
    /// Blocked when the raycast toward the entity hit any of the named layers; an empty raycast
    /// result means not blocked.
    /// </summary>
    bool TestEntityBlockedByLayersForRecipient(List<string> layernames, Entity entity, RangeTrackRecipientInfo recipient)
    {
        bool isBlocked = false;

        List<int> hitLayers = GetLayerIndicesFromRaycastToEntity(entity);

        foreach (string layername in layernames)
        {
            int layerInt = LayerMask.NameToLayer(layername);
            isBlocked |= hitLayers.Contains(layerInt);
        }
        return isBlocked;
    }

    /// <summary>
    /// Returns the cached layers when this same entity was just raycast, so several recipients
    /// reuse one ray; the ray always starts at the owner's position, whatever the recipient. When
    /// both the entity and the owner are air units, no ray is cast and the empty list counts as
    /// unblocked.
    /// </summary>
    List<int> GetLayerIndicesFromRaycastToEntity(Entity entity)
    {
        List<int> myRaycastLayerIndices = new List<int>();

        if (LastRaycastTarget != null && LastRaycastTarget == entity)
        {
            return LastRaycastResult;
        }

        Vector3 recipientPos = Model.OwnEntity.transform.position;
        bool isFlyer = entity.Model.EntityConfig.UnitType == UnitType.Air && Model.EntityConfig.UnitType == UnitType.Air;

        if (!isFlyer)
        {
            // casting a ray to a flying target - who knows where such a ray could hit something
            Vector3 trackedEntityPos = entity.transform.position;
            myRaycastLayerIndices = PhysicsHelper.RaycastLayersHitByIndex(recipientPos, trackedEntityPos, PhysicsHelper.PhysicsType.Physics2D);
        }

        LastRaycastTarget = entity;
        LastRaycastResult = myRaycastLayerIndices;

        return myRaycastLayerIndices;
    }

    /// <summary>
    /// Passes when the angle, 0 to 180 degrees, between the recipient's up axis and the direction
    /// from this transform to the entity is at most half the arc.
    /// </summary>
    bool TestIfEntitiyIsInArcOfRecipient(Entity entity, RangeTrackRecipientInfo recipient)
    {
        EntityIsInRecipientArcSpace[entity][recipient] = false;
        //calculate the vector pointing to the tracked target
        Vector3 vectorToEntity = entity.transform.position - transform.position;

        //use it to calculate an angle between the vector and the up axis of the recipients transform, between 0 and 180 degrees.
        float angleToEntity = Vector3.Angle(recipient.RotationRootTransform.up, vectorToEntity);

        return angleToEntity <= recipient.ArcSizeHalfed;
    }

    #endregion

    #region Register

    /// <summary>
    /// Seeds the cached distance and sets false flags for every registered radius and recipient, so
    /// the first timed update treats the entity as outside and fires enter if it is already near.
    /// Dictionary.Add throws if the entity is already cached.
    /// </summary>
    void HandleEntityAddedToTrackList(Entity addedEntity)
    {
        float squaredDist = GetSquaredDistanceToEntity(addedEntity);

        CalculatedDistancesToEntities.Add(addedEntity, squaredDist);

        foreach (float range in RangeToTrackRecipientMapping.Keys)
        {
            EntityIsInRangeTracker[addedEntity][range] = false;
        }

        foreach (RangeTrackRecipientInfo trackRecipients in RangeTrackRecipients)
        {
            EntityIsInRecipientArcSpace[addedEntity][trackRecipients] = false;
            EntityIsInRecipientShootingSpace[addedEntity][trackRecipients] = false;
            EntityIsVisibleForRecipient[addedEntity][trackRecipients] = false;
            EntityNotBlockedByLandmarkForRecipient[addedEntity][trackRecipients] = false;
        }
    }

    /// <summary>
    /// Fires leave for recipients that had reported the entity, but only for radii whose threshold
    /// plus offset still contains the last cached distance; it then drops every per-entity entry.
    /// </summary>
    void HandleEntityRemovedFromTrackList(Entity removedEntity)
    {
        IEnumerable<float> registeredRanges = RangeToTrackRecipientMapping.Keys;
        foreach (float registeredRange in registeredRanges)
        {
            float rangeWithEntitySizeConsidered = GetSquared(registeredRange + removedEntity.Model.EntityConfig.Size);

            float dist = CalculatedDistancesToEntities[removedEntity];


            // Uses the last cached distance with the hysteresis offset.
            if (dist <= rangeWithEntitySizeConsidered + OffsetBeforeRegisteringUnitLeftRange)
            {
                List<RangeTrackRecipientInfo> recipientsWithThisRange = RangeToTrackRecipientMapping[registeredRange];
                foreach (RangeTrackRecipientInfo curRecipient in recipientsWithThisRange)
                {
                    if (EntityIsInRecipientShootingSpace[removedEntity][curRecipient])
                    {
                        curRecipient.OnLeaveRangeCallback(removedEntity);
                    }
                }
            }

        }

        CalculatedDistancesToEntities.Remove(removedEntity);
        EntityIsInRangeTracker.Remove(removedEntity);
        EntityIsInRecipientArcSpace.Remove(removedEntity);
        EntityIsInRecipientShootingSpace.Remove(removedEntity);
        EntityIsVisibleForRecipient.Remove(removedEntity);
        EntityNotBlockedByLandmarkForRecipient.Remove(removedEntity);
    }

    /// <summary>
    /// Registers a full-circle recipient with arc size 0 and no rotation reference.
    /// </summary>
    public void RegisterRange(float rangeRadius, System.Action<Entity> onEnterCallback, System.Action<Entity> onLeaveCallback, bool testForVisibility = false, bool testForLandmarks = false)
    {
        RegisterRange(rangeRadius, 0.0f, null, onEnterCallback, onLeaveCallback, testForVisibility, testForLandmarks);
    }

    /// <summary>
    /// Each recipient is kept in the list and under its radius, and registering the same radius
    /// again adds another recipient to that key. The collider only grows: registering radius 5
    /// after radius 8 leaves it at 8.
    /// </summary>
    public void RegisterRange(float rangeRadius, float arcSize, Transform rotRefTrans, System.Action<Entity> onEnterCallback, System.Action<Entity> onLeaveCallback, bool testForVisibility = false, bool testForLandmarks = false)
    {
        RangeTrackRecipientInfo recipientInfo = new RangeTrackRecipientInfo(arcSize, rotRefTrans, onEnterCallback, onLeaveCallback, testForVisibility, testForLandmarks);
        RangeTrackRecipients.Add(recipientInfo);
        RangeToTrackRecipientMapping.Add(rangeRadius, recipientInfo);

        if (rangeRadius > MaxRegisteredRange)
        {
            MaxRegisteredRange = rangeRadius;

            if (TrackType == RangeTrackType.ByCollider)
            {
                SetColliderRadius(MaxRegisteredRange);
            }
        }
    }

    /// <summary>
    /// Called only in ByCollider mode, where Setup has confirmed the relay exists.
    /// </summary>
    void SetColliderRadius(float newRadius)
    {
        ColliderRelay.SetRadius(newRadius);
    }

    #endregion

    #region Utilities

    float GetSquaredDistanceToEntity(Entity testedEntity)
    {
        return GetSquaredDistanceBetweenEntities(testedEntity, Model.OwnEntity);
    }

    /// <summary>
    /// Compares positions in the XY plane only; for example, (3,4,10) against (0,0,0) gives 25. A
    /// null entity yields 0.
    /// </summary>
    float GetSquaredDistanceBetweenEntities(Entity entityX, Entity entityY)
    {
        if (entityX == null || entityY == null)
        {
            return 0f;
        }

        return ((Vector2)(entityX.transform.position - entityY.transform.position)).sqrMagnitude;
    }

    /// <summary>
    /// Ranks entities by squared distance truncated to int, so entities at 2.3 and 2.9 rank
    /// equally.
    /// </summary>
    Entity FindClosestTrackedEntity()
    {
        Entity closest = null;
        closest = TrackedEntities.GetElementWithLowestValue(x => (int)GetSquaredDistanceToEntity(x));

        return closest;
    }

    float GetSquared(float val)
    {
        return val * val;
    }

    #endregion
}
