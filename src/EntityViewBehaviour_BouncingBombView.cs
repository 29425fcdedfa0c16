/*
 * Animates a bouncing bomb spell relative to its entity: ground hit points lie along local +y, and
 * a ghost entity only shows position markers at them, while a real one shows indicators and runs
 * the bomb. UpdateBehaviour drives a state machine from an initial fall through the bounces to the
 * final target, with a stopwatch restarted for each leg and the shadow following beneath. Each
 * ground hit fires a model event and spawns a fire effect that is stopped after the entity's
 * lifetime. A pooled explosion follows the last hit, and another event fires once EffectCount
 * effects report finished.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Warzone.Systems;

public class EntityViewBehaviour_BouncingBombView : EntityBehaviourBase<EntityView> 
{
    #region Types
    /// <summary>
    /// Stages of the bomb run; ReachedCurrentTarget and ReachedFinalTarget each last one update,
    /// because their handlers move on at once.
    /// </summary>
    private enum BombState
    {
        None,
        InitialFalloff,
        Bouncing,
        ReachedCurrentTarget,
        ReachedFinalTarget,
        Finished,
    }

    private class EffectsTimeMapping
    {
        public GameObject EffectGO;
        public float TimeAlive;
        public GameObject Indicator;
    }

    /// <summary>
    /// Tuning for the bomb's path and effects; Setup replaces FireLifeTime and ImpactSizes with
    /// values from the entity config.
    /// </summary>
    [Serializable]
    public struct BouncingBombConfig
    {
        public int Bounces;
        public float InitialDistanceFromStart;
        public float DistanceBetweenBounces;
        public float FireLifeTime;
        public float InitialStartHeight;
        public float BetweenBouncesHeight;
        /// <summary>
        /// Each bounce after the first peaks this factor lower than the one before: with 0.8, the
        /// second bounce peaks at 3 × 0.8 = 2.4.
        /// </summary>
        public float BounceHeightDecraseFactor;
        public float InitialFallTime;
        public float BounceTime;

        public AnimationCurve InitialFallCurve;
        public AnimationCurve BetweenBouncesParabel;

        public List<float> ImpactSizes;

        /// <summary>
        /// One fire effect per ground hit, counting the initial landing plus each bounce;
        /// HandleEffectStopped waits for this many finished effects.
        /// </summary>
        public int EffectCount
        {
            get
            {
                return Bounces + 1;
            }
        }

        /// <summary>
        /// Lays the ground hits along local +y, the first at the origin and then one per bounce
        /// every DistanceBetweenBounces; 2 bounces with 3.5 spacing give (0,0), (0,3.5), (0,7).
        /// </summary>
        public List<Vector2> CalculateGroundHitPositions()
        {
            List<Vector2> hitPositions = new List<Vector2>();
            Vector2 currentHitPos = new Vector2(0, 0);
            hitPositions.Add(currentHitPos);
            for(int i = 0; i < Bounces; i++)
            {
                currentHitPos += new Vector2(0,DistanceBetweenBounces);
                hitPositions.Add(currentHitPos);
            }
            return hitPositions;
        }
    }
    #endregion

    #region Common Properties
    public override string BehaviourId
    {
        get { return "BouncingBombView"; }
    }

    [SerializeField]
    private BouncingBombConfig Config = new BouncingBombConfig()
    {
        Bounces = 2,
        InitialDistanceFromStart = 4f,
        DistanceBetweenBounces = 3.5f,
        FireLifeTime = 5f,
        InitialStartHeight = 10f,
        BetweenBouncesHeight = 3f,
        BounceHeightDecraseFactor = 0.8f,
        InitialFallTime = 1f,
        BounceTime = 1f,

        InitialFallCurve = new AnimationCurve(new Keyframe(0,1), new Keyframe(1,0)),
        BetweenBouncesParabel = new AnimationCurve(new Keyframe(0,0), new Keyframe(0.5f, 1), new Keyframe(1,0)),

        ImpactSizes= new List<float>()
        {
            1.5f,
            1.5f,
            2f
        }
    };

    [SerializeField]
    private GameObject IndicatorPrefab;
    [SerializeField]
    private GameObject PositionMarkerPrefab;
    [SerializeField]
    private GameObject EffectPrefab;
    [SerializeField]
    private GameObject BombGO;
    [SerializeField]
    private GameObject ShadowGO;
    [SerializeField]
    private Animator BombAnimator;
    [SerializeField]
    private PoolableObject FinalTargetExplosion;

    private List<Vector2> HitPositions;
    private List<GameObject> Effects;
    private List<GameObject> Indicators;

    /// <summary>
    /// Number of bounces started so far; it also indexes Indicators for the fire spawned at each
    /// hit.
    /// </summary>
    private int BombBounces;
    /// <summary>
    /// Shadow scale runs from ShadowMaxSize on the ground to ShadowMinSize at InitialStartHeight.
    /// </summary>
    private int ShadowMinSize = 1;
    private int ShadowMaxSize = 2;
    private BombState CurrentBombState;
    private Vector2 CurrentBombMoveStartPos;
    private Vector2 CurrentBombMoveTarget;
    private Stopwatch BombTraverseWatch;

    private List<EffectsTimeMapping> ActiveEffects;
    #endregion

    #region Lifecycle
    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        // A missing bomb object or animator logs an error and returns before the watch, effect
        // list and markers are created.
        HitPositions = Config.CalculateGroundHitPositions();
        if(BombGO != null)
        {
            if(BombAnimator == null)
            {
                PrintBehaviourMessage("Bomb Game Object is missing its animator!", LogType.Error);
                return;
            }
        }
        else
        {
            PrintBehaviourMessage("Missing Bomb Game Object!", LogType.Error);
            return;
        }

        Config.FireLifeTime = Model.EntityConfig.LifeTime.AsFloat();

        Config.ImpactSizes = new List<float>();
        // Builds Bounces + 2 sizes, one more than there are hit positions, all equal to the
        // spell's area effect radius; with 2 bounces that is 4 sizes for 3 markers, and
        // AdjustGOSizesWithSizeList reads only the first 3.
        for(int i = 0; i < Config.Bounces + 1 + 1;i++)
        {
            Config.ImpactSizes.Add(Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius);
        }

        BombBounces = 0;
        BombTraverseWatch = new Stopwatch();
        ActiveEffects = new List<EffectsTimeMapping>();

        // Ghosts only show where the bomb will land; the bomb and its shadow are hidden and no
        // movement is started.
        if(Model.IsGhost)
        {
            ShowPositionMarkers();
            BombGO.SetActive(false);
            ShadowGO.SetActive(false);
        }
        else
        {
            ShowIndicators();
            BombGO.SetActive(true);
            StartBombMovemenet();
            FinishedEffects = 0;
            // Rotation spans the whole flight: the defaults give 1 × 2 + 1 = 3, so
            // StartBombRotateAnimation sets the animator speed to 1/3.
            float duration = ((Config.BounceTime * Config.Bounces) + Config.InitialFallTime);
            StartBombRotateAnimation(duration);
        }
    }

    private int FinishedEffects;

    private void ShowIndicators()
    {
        Indicators = CreateMarkerAtHitPositions(IndicatorPrefab);
        AdjustGOSizesWithSizeList(Indicators, Config.ImpactSizes);
    }

    /// <summary>
    /// Scales each object uniformly by the size at its index; if the sizes run out, it logs an
    /// error and leaves the remaining objects unscaled.
    /// </summary>
    private void AdjustGOSizesWithSizeList(List<GameObject> listGOs, List<float> sizeList)
    {
        for(int i = 0; i < listGOs.Count; i++)
        {
            if(i >= sizeList.Count)
            {
                PrintBehaviourMessage("Missing size definition for index: " + i, LogType.Error);
                break;
            }
            float size = sizeList[i];
            listGOs[i].transform.localScale = new Vector3(size, size, size);
        }
    }

    private void ShowPositionMarkers()
    {
        List<GameObject> markers = CreateMarkerAtHitPositions(PositionMarkerPrefab);
        AdjustGOSizesWithSizeList(markers, Config.ImpactSizes);
    }

    private List<GameObject> CreateMarkerAtHitPositions(GameObject prefab)
    {
        List<GameObject> createdGOs = new List<GameObject>();
        foreach (Vector2 pos in HitPositions)
        {
            GameObject curGO = InsitantiatePrefabAtLocalPos(prefab, pos);
            createdGOs.Add(curGO);
        }
        return createdGOs;
    }

    /// <summary>
    /// Parents the instance to the entity root and places it at pos in local space, so the hit
    /// positions follow the entity's position and rotation.
    /// </summary>
    private GameObject InsitantiatePrefabAtLocalPos(GameObject prefab, Vector2 pos)
    {
        GameObject spawnedPrefab = UnityEngine.Object.Instantiate(prefab) as GameObject;
        spawnedPrefab.transform.SetParent(Model.OwnEntity.transform);
        spawnedPrefab.transform.localPosition = Vector3.zero + pos.ToVector3();
        spawnedPrefab.SetActive(true);
        return spawnedPrefab;
    }

    private void StartBombMovemenet()
    {
        CurrentBombState = BombState.InitialFalloff;
        CurrentBombMoveTarget = new Vector2(0, 0);
        
        // The bomb starts InitialDistanceFromStart before the first hit on y and
        // InitialStartHeight up, with height stored as negative z; the defaults give (0, -4, -10),
        // and the shadow sits at the same spot on the ground.
        BombGO.transform.localPosition = new Vector3(0, -Config.InitialDistanceFromStart, -Config.InitialStartHeight);
        ShadowGO.transform.localPosition = new Vector3(0, -Config.InitialDistanceFromStart, 0);
        UpdateShadowSize();

        BombTraverseWatch.Start(Config.InitialFallTime);
    }

    private void UpdateShadowSize()
    {
        // dist is negative, so the size shrinks with height: at z = -10 with a start height of 10,
        // amount is 1 and the size is 2 - 1 = 1; on the ground amount is 0 and the size is 2.
        float dist = ShadowMinSize - ShadowMaxSize;
        float amount = -BombGO.transform.localPosition.z / Config.InitialStartHeight;
        float curSize = ShadowMaxSize + (amount * dist);
        ShadowGO.transform.localScale = new Vector3(curSize, curSize, curSize);
    }

    private void StartBombRotateAnimation(float initialFallTime)
    {
        // A speed of 1/duration stretches a one-second clip over the given duration; Setup passes
        // the whole flight time.
        BombAnimator.speed = 1 / initialFallTime;
        BombAnimator.SetTrigger("Roll");
    }
    #endregion

    #region Update
    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();
        if (Model.IsGhost)
        {
            return;
        }
        BombTraverseWatch.UpdateTime();
        switch(CurrentBombState)
        {
            case BombState.InitialFalloff:
                TraverseToFallTarget();
                break;
            case BombState.Bouncing:
                TraverseToBounceTarget();
                break;
            case BombState.ReachedCurrentTarget:
                HandleBombReachedTarget();
                break;
            case BombState.ReachedFinalTarget:
                HandleReachedFinalTarget();
                break;
            case BombState.Finished:
                break;
            case BombState.None:
            default:
                PrintBehaviourMessage("Unhandled bomb state: " + CurrentBombState.ToString(), LogType.Error);
                break;
        }

        // Fire effects age every update whatever the bomb's state, so they keep burning after
        // Finished.
        UpdateActiveEffects();
    }

    private void UpdateActiveEffects()
    {
        // Rebuilds the list each update: effects still under FireLifeTime carry over. An effect
        // that crosses it gets a "stop" trigger, and "LockOff" too if its indicator has an
        // Animator, and is then dropped; an effect with no Animator is logged and dropped as well.
        List<EffectsTimeMapping> updatedEffects = new List<EffectsTimeMapping>();
        foreach(EffectsTimeMapping curEffect in ActiveEffects)
        {
            if(curEffect.TimeAlive < Config.FireLifeTime)
            {
                curEffect.TimeAlive += Time.deltaTime;
                if(curEffect.TimeAlive >= Config.FireLifeTime)
                {
                    Animator effectAnimator = curEffect.EffectGO.GetComponent<Animator>();
                    if(effectAnimator == null)
                    {
                        PrintBehaviourMessage("Fire Effect is missing an animator!", LogType.Error);
                        continue;
                    }
                    effectAnimator.SetTrigger("stop");
                    Animator indicatorAnimator = curEffect.Indicator.GetComponent<Animator>();
                    if(indicatorAnimator != null)
                    {
                        indicatorAnimator.SetTrigger("LockOff");
                    }
                }
                else
                {
                    updatedEffects.Add(curEffect);
                }
            }
        }
        ActiveEffects = updatedEffects;
    }

    private void TraverseToFallTarget()
    {
        Vector3 traverseInformation = Vector3.zero;
        // y runs linearly from -InitialDistanceFromStart to the target y; with the defaults at
        // half time it is -4 + 4 × 0.5 = -2, while height follows InitialFallCurve from 10 down to
        // 0.
        traverseInformation.y = -Config.InitialDistanceFromStart + ((CurrentBombMoveTarget.y + Config.InitialDistanceFromStart) * BombTraverseWatch.TimePastNormalized);
        traverseInformation.z = -Config.InitialFallCurve.Evaluate(BombTraverseWatch.TimePastNormalized) * Config.InitialStartHeight;
        BombGO.transform.localPosition = traverseInformation;
        Vector3 shadowPos = traverseInformation;
        shadowPos.z = 0;
        ShadowGO.transform.localPosition = shadowPos;
        UpdateShadowSize();

        // The ReachedCurrentTarget handling runs on the next update, not this one.
        if (BombTraverseWatch.TimePastNormalized >= 1)
        {
            CurrentBombState = BombState.ReachedCurrentTarget;
        }
    }

    private void TraverseToBounceTarget()
    {
        Vector3 traverseInformation = Vector3.zero;
        float initialSpikeFactor = 1;
        // Computes BounceHeightDecraseFactor to the power BombBounces - 1, because BombBounces is
        // already incremented when a bounce starts: 1 for the first bounce and 0.8 for the second.
        for(int i = 0; i < BombBounces - 1; i++)
        {
            initialSpikeFactor *= Config.BounceHeightDecraseFactor;
        }

        float distanceToTarget = CurrentBombMoveTarget.y - CurrentBombMoveStartPos.y;
        traverseInformation.y = CurrentBombMoveStartPos.y + (distanceToTarget * BombTraverseWatch.TimePastNormalized);
        // With the default parabola, which is 0 at both ends and 1 midway, the bomb touches down
        // at each target and peaks at BetweenBouncesHeight times the factor.
        traverseInformation.z = -Config.BetweenBouncesParabel.Evaluate(BombTraverseWatch.TimePastNormalized) * Config.BetweenBouncesHeight * initialSpikeFactor;
        BombGO.transform.localPosition = traverseInformation;
        Vector3 shadowPos = traverseInformation;
        shadowPos.z = 0;
        ShadowGO.transform.localPosition = shadowPos;
        UpdateShadowSize();

        if (BombTraverseWatch.TimePastNormalized >= 1)
        {
            CurrentBombState = BombState.ReachedCurrentTarget;
        }
    }

    private void HandleBombReachedTarget()
    {
        // The event carries the bomb's world position, while fires are placed at the local target.
        Vector3 reachedPosition = BombGO.transform.position;
        
        Model.FireGenericEvent("OnBouncingBombHitGround", reachedPosition);
        // Trace with 2 bounces: the fall ends with BombBounces 0, a fire at index 0 and the next
        // target 3.5; then 1, a fire at index 1 and the target 7; then 2 reaches the limit, the
        // fire at index 2 is the last one and the final state follows.
        if (BombBounces >= Config.Bounces)
        {
            CurrentBombState = BombState.ReachedFinalTarget;
            SpawnFireAtPos(CurrentBombMoveTarget, Indicators[BombBounces]);
            return;
        }
        SpawnFireAtPos(CurrentBombMoveTarget, Indicators[BombBounces]);

        BombBounces++;
        CurrentBombMoveStartPos = CurrentBombMoveTarget;
        CurrentBombMoveTarget = CurrentBombMoveStartPos + new Vector2(0, Config.DistanceBetweenBounces);
        BombTraverseWatch.Reset();
        BombTraverseWatch.Start(Config.BounceTime);
        CurrentBombState = BombState.Bouncing;
    }

    private void RemoveIndicatorForPos(int index)
    {
        Indicators[index].SetActive(false);
    }

    private void SpawnFireAtPos(Vector2 pos, GameObject indicatorGO)
    {
        GameObject spawnedPrefab = InsitantiatePrefabAtLocalPos(EffectPrefab, pos);

        Animator effectAnimator = spawnedPrefab.GetComponent<Animator>();
        if(effectAnimator == null)
        {
            PrintBehaviourMessage("Missing effect animator!", LogType.Error);
        }
        else
        {
            // Each effect's AnimatorFinished behaviour reports back through HandleEffectStopped,
            // which counts the finished fires.
            effectAnimator.GetBehaviour<AnimatorFinished>().OnStateEntered += HandleEffectStopped;
        }

        ActiveEffects.Add(new EffectsTimeMapping()
        {
            EffectGO = spawnedPrefab,
            TimeAlive = 0,
            Indicator = indicatorGO
        });
    }

    private void HandleEffectStopped()
    {
        FinishedEffects++;
        // Fires the finished event once the count reaches EffectCount, the number of ground hits.
        if(FinishedEffects >= Config.EffectCount)
        {
            Model.FireGenericEvent("OnBouncingBombEffectsFinished", null);
        }
    }

    private void HandleReachedFinalTarget()
    {
        Vector3 reachedPosition = BombGO.transform.position;
        Model.FireGenericEvent("OnBouncingBombReachedFinalDestination", reachedPosition);

        // Places a pooled explosion at the bomb's last world position and then hides the bomb and
        // shadow; in Finished, later updates only age the fires.
        SpawnExplosion();
        BombGO.SetActive(false);
        ShadowGO.SetActive(false);
        CurrentBombState = BombState.Finished;
    }

    private void SpawnExplosion()
    {
        IPoolable newPoolable = AssetProvider.Instance.GetAsset(FinalTargetExplosion);
        GameObject rootObject = newPoolable.GetRootObject();
        rootObject.transform.position = BombGO.transform.position;
    }

    #endregion

}
