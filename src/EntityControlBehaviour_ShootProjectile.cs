/*
 * Fires projectiles from this entity once it is dropped, choosing start points and targets by
 * StartingPositionType, and ends the entity when the shooting is over. HandleEntityDropped picks
 * targets or starts the lifetime stopwatch, then StartShooting launches one coroutine per
 * projectile; each waits its delay before ShootProjectile spawns a pooled instance, initializes it
 * and subscribes to its hit and destroy events. In one-cast mode those events feed a shared
 * counter that schedules Model.Kill. In lifetime mode the stopwatch fires another volley on each
 * interval and removes the model when time is up. UpdateBehaviour must tick both stopwatches every
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zalvitia.Common;
using TrueSync;
using UnityEngine;
using Warzone.Helper;
using Warzone.Systems;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;


public class EntityControlBehaviour_ShootProjectile : EntityBehaviourBase<EntityController>
{
    public StartingPositionType StartingPositionType;
    public DamamgeDistributionType DistributionType;
    public EffectLength EffectLength;
    public GameObject ProjectilePrefab;
    public GameObject DamageAreaIndicator;
    public float DestroyIndicatorWaitTime;
    public GameObject AfterCastDamageIndicator;
    public List<Transform> RelativeStartingTransforms;
    public List<Transform> RelativeTargetPositions;
    public List<float> SpawnDelays;
    public float WaitAfterLastMissileBeforeDestroy;

    /// <summary>
    /// Number of projectiles per volley in the positioned modes. SpawnDelays is indexed by the same
    /// projectile index, and so is RelativeStartingTransforms in RelativePosition mode, so both
    /// need at least this many entries.
    /// </summary>
    private int ProjectileTotalAmount => RelativeTargetPositions.Count;

    /// <summary>
    /// Filled only in StrongestTargetsPos mode by FindStrongestEnemyEntities. It holds at most
    /// three entities, highest current health first.
    /// </summary>
    public List<Entity> StrongestEntititesInArea;

    /// <summary>
    /// Every projectile spawned so far, across all volleys. In StrongestTargetsPos mode its count
    /// is the total that the destroyed counter is compared with.
    /// </summary>
    private List<GameObject> Projectiles;
    /// <summary>
    /// Counts projectiles that have reported a hit or their destruction. It only goes up in
    /// RemoveAfterOneCast mode.
    /// </summary>
    private int ProjectilesDestroyedAmount;

    /// <summary>
    /// Neither stopwatch advances on its own. UpdateBehaviour calls UpdateTime on them each frame
    /// after the drop.
    /// </summary>
    private Stopwatch LifeTimeWatch;
    private Stopwatch DestroyIndicatorWatch; 

    /// <summary>
    /// Set at the end of HandleEntityDropped. Until then UpdateBehaviour ticks no stopwatch.
    /// </summary>
    private bool IsDropped;

    public override string BehaviourId
    {
        get { return "ShootProjectile"; }
    }

    /// <summary>
    /// Resets the per-instance state before any drop, so the counters start at zero and the
    /// indicators are sized while the area indicator is still the visible one.
    /// </summary>
    protected override void Setup(EntityModel model, EntityController controller)
    {
        base.Setup(model, controller);
        ProjectilesDestroyedAmount = 0;
        Projectiles = new List<GameObject>();
        LifeTimeWatch = new Stopwatch();
        DestroyIndicatorWatch = new Stopwatch();
        SetupIndicators();
    }

    private void SetupIndicators()
    {
        // The indicator scale equals the area effect radius, and falls back to the spell's attack
        // range when the radius is zero. For example, radius 0 and range 3 give a uniform scale of
        // (3,3,3).
        var attackRange = Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;
        if (attackRange == 0f)
        {
            attackRange = Model.EntityConfig.SpellConfig.AttackRange.AsFloat();
        }
        DamageAreaIndicator.transform.localScale = new Vector3(attackRange, attackRange, attackRange);

        // The after-cast indicator stays hidden until SwitchDamageAreadIndicator swaps it in on
        // drop. It is sized now so that both indicators match.
        if (AfterCastDamageIndicator != null)
        {
            AfterCastDamageIndicator.gameObject.SetActive(false);
            AfterCastDamageIndicator.transform.localScale = new Vector3(attackRange, attackRange, attackRange);
        }
    }

    /// <summary>
    /// Unsubscribes both stopwatch handlers before removing the model, so no later interval can
    /// start another volley.
    /// </summary>
    private void HandleLifeTimeOver()
    {
        LifeTimeWatch.OnIntervalReached -= HandleAttackIntervalReached;
        LifeTimeWatch.OnTimeIsUp -= HandleLifeTimeOver;
        Model.Remove();
    }

    /// <summary>
    /// Collects the entities within attack range of this entity and keeps those that pass the
    /// checker's enemy, layer and ghost conditions. It then stores up to three of them, those with
    /// the most current health.
    /// </summary>
    private void FindStrongestEnemyEntities()
    {
        Vector3 spellPosition = Model.OwnEntity.transform.position;
        float attackRangeAsFloat = Model.EntityConfig.SpellConfig.AttackRange.AsFloat();
        List<Entity> entitiesInArea = PhysicsHelper.GetEntitiesForPlayerInCircularArea(spellPosition, attackRangeAsFloat);
        List<Entity> possibleTargets = new List<Entity>();
        ConditionChecker<Entity, Entity> condChecker = GetCondChecker();
        foreach (Entity entity in entitiesInArea)
        {
            bool validRotationTarget = condChecker.Evaluate(entity, Model.OwnEntity);
            if (validRotationTarget)
            {
                possibleTargets.Add(entity);
            }
        }

        // The comparer subtracts x's health from y's and maps the sign to -1, 0 or 1, which sorts
        // in descending order. With healths 50 and 80, x=50 and y=80 give 30, so the 50 entity
        // sorts after the 80 one.
        possibleTargets.Sort(new Comparison<Entity>((x, y) =>
        {
            var result = y.Model.CurrentHealth - x.Model.CurrentHealth;
         
            if (result < 0)
            {
                return -1;
            }
            if (result > 0)
            {
                return 1;
            }
            return 0;
        }));

        // Takes three targets, or fewer when there are fewer candidates: five candidates give
        // three, two give two, and none gives an empty list.
        var numberOfSelectedTargets = 3;
        if (possibleTargets.Count < 3)
        {
            numberOfSelectedTargets = possibleTargets.Count;
        }
        StrongestEntititesInArea = new List<Entity>();
        for (int i = 0; i < numberOfSelectedTargets; i++)
        {
            StrongestEntititesInArea.Add(possibleTargets[i]);
        }
    }

    /// <summary>
    /// Only the two silo types are accepted. The silo object is looked up in the main base's
    /// generic data under the enum value's name, so those field names must match the enum members.
    /// </summary>
    private Vector3 GetPlayerBaseStartingPos(StartingPositionType startPosType)
    {
        if (startPosType != StartingPositionType.RightSiloSpawnPos && startPosType != StartingPositionType.LeftSiloSpawnPos)
        {
            Debug.LogError("Cannot get silo pos for StartingPositionType: " + startPosType);
            return Vector3.zero;
        }

        var player = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
        GameObject siloGo = player.MainBase.Model.GenericData.GetFieldValue<GameObject>(startPosType.ToString());
        return siloGo.transform.position;
    }

    protected override void HandleEntityDropped()
    {
        // StrongestTargetsPos chooses its targets once, here, and removes the model if none
        // qualify. Because the branches exclude each other, this mode never starts the lifetime
        // stopwatch.
        if (StartingPositionType == StartingPositionType.StrongestTargetsPos)
        {
            FindStrongestEnemyEntities();
            if (StrongestEntititesInArea.Count == 0)
            {
                Model.Remove();
            }
        }
        else if (EffectLength == EffectLength.LifeTimeLength)
        {
            // The stopwatch runs for the configured lifetime and raises an interval event every
            // AttackSpeed seconds. Each interval fires another volley through
            // HandleAttackIntervalReached.
            LifeTimeWatch.StartWithIntervals(Model.EntityConfig.LifeTime.AsFloat(), Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat());
            LifeTimeWatch.OnIntervalReached += HandleAttackIntervalReached;
            LifeTimeWatch.OnTimeIsUp += HandleLifeTimeOver;
        }
        // A positive wait hides the pre-cast area indicator after that many seconds.
        if (DestroyIndicatorWaitTime > 0f)
        {
            DestroyIndicatorWatch.Start(DestroyIndicatorWaitTime);
            DestroyIndicatorWatch.OnTimeIsUp += DestroyIndicator;
        }
        // The first volley fires at once on drop. IsDropped is set last, so the stopwatches only
        // tick from the next update on.
        StartShooting();
        SwitchDamageAreadIndicator();
        IsDropped = true;
    }

    private void DestroyIndicator()
    {
        DestroyIndicatorWatch.OnTimeIsUp -= DestroyIndicator;
        DamageAreaIndicator.SetActive(false);
    }

    /// <summary>
    /// Swaps the indicators only when an after-cast indicator is assigned. Otherwise the area
    /// indicator stays as it is.
    /// </summary>
    private void SwitchDamageAreadIndicator()
    {
        if (AfterCastDamageIndicator != null)
        {
            DamageAreaIndicator.SetActive(false);
            AfterCastDamageIndicator.SetActive(true);
        }
    }

    private void HandleAttackIntervalReached()
    {
        StartShooting();
    }

    /// <summary>
    /// StrongestTargetsPos starts one projectile per call, at index 0. The other modes start
    /// ProjectileTotalAmount projectiles. Each gets its own coroutine, so the delays run in
    /// parallel rather than adding up.
    /// </summary>
    private void StartShooting()
    {
        var spawnCount = 0;
        if (StartingPositionType == StartingPositionType.StrongestTargetsPos)
        {
            spawnCount = 1;
        }
        else
        {
            spawnCount = ProjectileTotalAmount;
        }

        for (int i = 0; i < spawnCount; i++)
        {
            StartCoroutine(Co_ShootProjectileWithDelay(i));
        }
    }

    /// <summary>
    /// Delays count from the start of the volley. For example, delays 0, 0.2 and 0.4 fire the shots
    /// 0.2 seconds apart.
    /// </summary>
    private IEnumerator Co_ShootProjectileWithDelay(int index)
    {
        yield return new WaitForSeconds(SpawnDelays[index]);
        ShootProjectile(index);
    }

    /// <summary>
    /// Works out the start point, rotation and target for one projectile index, then creates,
    /// initializes and records the projectile. The silo modes keep the identity rotation.
    /// </summary>
    private void ShootProjectile(int index)
    {
        Vector2 targetPos = Vector2.zero;
        Vector3 startingPos = new Vector3();
        Quaternion startingRot = Quaternion.identity;
        GameObject projectile = null;

        switch (StartingPositionType)
        {
            case StartingPositionType.RightSiloSpawnPos:
            case StartingPositionType.LeftSiloSpawnPos:
                startingPos = GetPlayerBaseStartingPos(StartingPositionType);
                targetPos = RelativeTargetPositions[index].position.ToVector2();
                break;
            case StartingPositionType.RelativePosition:
                Transform startTransform = RelativeStartingTransforms[index];
                startingPos = startTransform.position;
                startingRot = startTransform.rotation;
                targetPos = RelativeTargetPositions[index].position.ToVector2();
                break;
            case StartingPositionType.StrongestTargetsPos:
                // Skips the shot when the target list is too short for this index or its entry is
                // null.
                if (StrongestEntititesInArea.Count <= index || StrongestEntititesInArea[index] == null)
                {
                    return;
                }
                targetPos = (Vector2)StrongestEntititesInArea[index].transform.position;
                break;
            // Start and target are drawn independently, so a projectile can pair any start
            // transform with any target.
            case StartingPositionType.RandomPosition:
                var foundStartTrans = GetRandomTransFromList(RelativeStartingTransforms);
                startingPos = foundStartTrans.position;
                startingRot = foundStartTrans.rotation;

                var foundTargetTrans = GetRandomTransFromList(RelativeTargetPositions);
                targetPos = foundTargetTrans.position.ToVector2();
                break;
        }

        // For Player2, the start rotation is combined with an extra rotation built here before the
        // projectile spawns.
        if (Model.PlayerSlotBelongingTo == PlayerSlot.Player2)
        {
            Quaternion additionalRot = new Quaternion();
            additionalRot.SetFromToRotation(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 180f));
            startingRot *= additionalRot;
        }

        projectile = CreateProjectile(startingPos, targetPos, startingRot);
        SetupProjectile(projectile, targetPos, index);
        Projectiles.Add(projectile);
    }

    /// <summary>
    /// Random.Range with integer bounds excludes the upper bound, so the index lies between 0 and
    /// Count-1. The list must not be empty.
    /// </summary>
    private Transform GetRandomTransFromList(List<Transform> possibleTransforms)
    {
        var randomIndex = Random.Range(0, possibleTransforms.Count);
        return possibleTransforms[randomIndex];
    }

    private void SetupProjectile(GameObject projectile, Vector2 targetPos, int index)
    {
        var effectDef = Model.EntityConfig.SpellConfig.WeaponEffectDefinition;
        // OnlyFirst zeroes the effect and building values for every index except 0.
        // SpreadByLifeTime derives the values from the lifetime and the attack speed.
        if (DistributionType == DamamgeDistributionType.OnlyFirst)
        {
            if (index != 0)
            {
                effectDef.EffectValue = 0;
                effectDef.BaseBuildingEffectValue = 0;
            }
        }
        else if (DistributionType == DamamgeDistributionType.SpreadByLifeTime)
        {
            effectDef.SetSpreadEffectValues(Model.EntityConfig.LifeTime.AsFloat(), Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat());
        }

        ProjectileBase projectileScript = projectile.GetComponent<ProjectileBase>();

        // In StrongestTargetsPos mode the projectile is cast to DelayedDirektStrike and aimed at
        // an entity. The other modes aim at a position and pass the enemy slot.
        if (StartingPositionType == StartingPositionType.StrongestTargetsPos)
        {
            var delayedStrike = projectileScript as DelayedDirektStrike;
            delayedStrike.Initialize(Model.OwnEntity, StrongestEntititesInArea[index], Model.PlayerSlotBelongingTo, effectDef, null);
        }
        else
        {
            PlayerSlot enemySlot = Player.GetEnemySlotForSlot(Model.PlayerSlotBelongingTo);
            projectileScript.Initialize(Model.OwnEntity, targetPos, Model.PlayerSlotBelongingTo, enemySlot, effectDef);
        }

        // Both events lead to the same counting step. Each handler unsubscribes from both events,
        // so a projectile is counted once, whichever event it raises first.
        projectileScript.OnHitTarget += HandleTargetHit;
        projectileScript.OnDestroyProjectile += HandleProjectileDestroyed;
    }

    private void HandleProjectileDestroyed(ProjectileBase hittingProjectile, GameObject go, EntityTypes entityType)
    {
        hittingProjectile.OnHitTarget -= HandleTargetHit;
        hittingProjectile.OnDestroyProjectile -= HandleProjectileDestroyed;

        TestIfAllProjectilesDestroyedAndDestroySelf();
    }

    private void HandleTargetHit(ProjectileBase hittingProjectile)
    {
        hittingProjectile.OnHitTarget -= HandleTargetHit;
        hittingProjectile.OnDestroyProjectile -= HandleProjectileDestroyed;

        TestIfAllProjectilesDestroyedAndDestroySelf();
    }

    /// <summary>
    /// In RemoveAfterOneCast mode the count is compared with the projectiles actually spawned for
    /// StrongestTargetsPos, and with the configured total otherwise. Reaching it starts the delayed
    /// kill. In LifeTimeLength mode nothing happens here, because HandleLifeTimeOver ends the
    /// entity.
    /// </summary>
    private void TestIfAllProjectilesDestroyedAndDestroySelf()
    {
        if (EffectLength == EffectLength.RemoveAfterOneCast)
        {
            ProjectilesDestroyedAmount++;
            if (StartingPositionType == StartingPositionType.StrongestTargetsPos)
            {
                if (ProjectilesDestroyedAmount == Projectiles.Count)
                {
                    StartCoroutine(Co_WaitBeforeDestroy());
                }
            }
            else if (ProjectilesDestroyedAmount == ProjectileTotalAmount)
            {
                StartCoroutine(Co_WaitBeforeDestroy());
            }
        }
        else if (EffectLength == EffectLength.LifeTimeLength)
        {
            return;
        }
    }

    /// <summary>
    /// StrongestTargetsPos spawns the projectile at the target itself, with the target's Vector2
    /// widened to a position whose z is zero.
    /// </summary>
    private GameObject CreateProjectile(Vector3 startingPos, Vector2 targetPos, Quaternion startingRot)
    {
        GameObject projectile = null;
        if (StartingPositionType == StartingPositionType.StrongestTargetsPos)
        {
            projectile = GetInstantiatedProjectile(ProjectilePrefab, targetPos, startingRot);
        }
        else
        {
            projectile = GetInstantiatedProjectile(ProjectilePrefab, startingPos, startingRot);
        }

        return projectile;
    }

    /// <summary>
    /// Takes an instance from the asset pool through the prefab's IPoolable component, then places
    /// and rotates its root object. Logs an error and returns null if the prefab has no such
    /// component.
    /// </summary>
    private GameObject GetInstantiatedProjectile(GameObject prefab, Vector3 spawnPos, Quaternion spawnRot)
    {
        IPoolable poolable = prefab.GetComponentWithInterface<IPoolable>();
        if (poolable == null)
        {
            PrintBehaviourMessage("Unable to get poolable component from prefab: " + prefab.name, LogType.Error);
            return null;
        }
        IPoolable instantiated = AssetProvider.Instance.GetAsset(poolable);
        GameObject root = instantiated.GetRootObject();
        root.transform.position = spawnPos;
        root.transform.rotation = spawnRot;
        return root;
    }

    private IEnumerator Co_WaitBeforeDestroy()
    {
        yield return new WaitForSeconds(WaitAfterLastMissileBeforeDestroy);
        Model.Kill();
    }

    /// <summary>
    /// The stopwatches tick only while the behaviour is enabled, the entity is not held by the
    /// player, and the drop has happened.
    /// </summary>
    protected override void UpdateBehaviour()
    {
        if (!IsEnabled)
        {
            return;
        }

        if (Model.CurrentActionState == EntityActionState.HeldByPlayer)
        {
            return;
        }

        if (!IsDropped)
        {
            return;
        }

        if (EffectLength == EffectLength.LifeTimeLength)
        {
            LifeTimeWatch.UpdateTime();
        }

        if (DestroyIndicatorWatch.IsRunning)
        {
            DestroyIndicatorWatch.UpdateTime();
        }
    }

    /// <summary>
    /// Builds a new checker on each call with three conditions: the entity belongs to a different
    /// player slot than the shooter, its layer name is not in EntityModel.IGNORED_LAYERS, and it is
    /// not a ghost.
    /// </summary>
    private ConditionChecker<Entity, Entity> GetCondChecker()
    {
        ConditionChecker<Entity, Entity> condChecker = new ConditionChecker<Entity, Entity>();
        condChecker.Setup();
        condChecker.AddCondition("isEnemy", (otherEntity, shootingEntity) =>
        {
            return otherEntity.Model.PlayerSlotBelongingTo != shootingEntity.Model.PlayerSlotBelongingTo;
        });

        condChecker.AddCondition("isNotOnIgnoredLayer", (otherEntity, shootingEntity) =>
        {
            return !EntityModel.IGNORED_LAYERS.Contains(LayerMask.LayerToName(otherEntity.gameObject.layer));
        });
        condChecker.AddCondition("isNotGhost", (otherEntity, shootingEntity) =>
        {
            return !otherEntity.Model.IsGhost;
        });
        return condChecker;
    }
}
