/*
 * Animates one pooled reward icon from its spawn point to a target position through a fixed
 * sequence of phases. Initialise picks the icon, a random start scale and a random drift vector,
 * then starts a delay coroutine that moves the phase to SlowDown. Every later phase change goes
 * through the CurrentPhase setter, which starts the matching stopwatch and shows or hides
 * IconRoot. Update runs the current phase (drift and slow down, grow to full scale, fly at the
 * target), then either moves by the current step or snaps to the target and hands the element back
 * through OnRelease. A HideFloatyCurrencyIcon message skips straight to the target.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using Warzone.Systems;

public class FloatingElementHandler : UIMonoBehaviour, IPoolable
{
    public Action<IPoolable> OnRelease { get; set; }
    public string PoolId { get { return "FloatingRewardElement"; } }

    /// <summary>
    /// Pairs a reward type with the icon object shown for it; ShowSpriteForType activates only
    /// entries whose Type matches, so an unmapped type hides every icon.
    /// </summary>
    [Serializable]
    public struct RewardTypeToPrefabMapping
    {
        public RewardType Type;
        public GameObject IconGO;
    }

    public AnimationCurve SlowDownCurve;
    public AnimationCurve ScaleUpCurve;
    public AnimationCurve SpeedUpCurve;

    /// <summary>
    /// Range for the length of the random starting drift, which is added to the position once per
    /// frame without scaling by frame time.
    /// </summary>
    public float InitialMinSpeed = 1.2f;
    public float InitialMaXSpeed = 1.4f;

    public float InitialScaleMin = 0.25f;
    public float InitialScaleMax = 0.5f;

    /// <summary>
    /// Each phase samples its curve at elapsed stopwatch time divided by its duration and ends once
    /// that time reaches the duration.
    /// </summary>
    public float TimeWhenSlowDownReached = 1f;
    public float TimeWhenGrowFinished = 1f;
    public float TimeWhenMaxSpeedReached = 0.5f;

    /// <summary>
    /// Cap on the per-frame step length during the GoToTarget phase.
    /// </summary>
    public float MaxSpeed = 5f;

    /// <summary>
    /// Stagger between elements of one spawn: the element with index 3 waits 3 × 0.1 = 0.3 before
    /// it starts drifting.
    /// </summary>
    [SerializeField]
    private float delayPerItem = 0.1f;

    public List<RewardTypeToPrefabMapping> RewardTypeIcons;
    public GameObject IconRoot;

    public enum RewardType
    {
        None,
        SC,
        HC,
        XP,
        Box
    }
    private RewardType ElementRewardType;

    private Vector2 TargetPos;

    private Vector2 StartMoveDirection; //Vec2
    private Vector2 CurrentMoveDirection;
    private float StartScale;
    private float CurrentScale;
    private float ScaleTimer;

    /// <summary>
    /// Unit direction to the target, fixed when GoToTarget begins, so the final flight is a
    /// straight line from where growth ended.
    /// </summary>
    private Vector2 DistToTargetVector;

    private enum MovePhase
    {
        None,
        SlowDown,
        Grow,
        GoToTarget,
        ReachedTarget
    }

    private Warzone.Systems.Stopwatch SlowDownStopWatch;
    private Warzone.Systems.Stopwatch GrowStopWatch;
    private Warzone.Systems.Stopwatch SpeedUpWatch;

    /// <summary>
    /// Initialise does not reset this, so a reused element keeps ReachedTarget and stays idle until
    /// its delay coroutine sets SlowDown.
    /// </summary>
    private MovePhase _currentPhase = MovePhase.None;

    /// <summary>
    /// Assigning through this property rather than the field is what starts each phase's stopwatch
    /// and toggles IconRoot.
    /// </summary>
    private MovePhase CurrentPhase
    {
        get { return _currentPhase; }
        set
        {
            _currentPhase = value;
            HandleCurrentPhaseChanged(value);
        }
    }

    private Coroutine WaitBeforeMovingCoroutine;

    public void Initialise(RewardType type, int count, Vector2 _targetPos)
    {
        TargetPos = _targetPos;
        ShowSpriteForType(type);
        RectTransform.localScale = new Vector3(1f, 1f, 1f);
        float depth = -10.0f;
        RectTransform.localPosition = new Vector3(RectTransform.localPosition.x, RectTransform.localPosition.y, depth);

        // A roll of 0.4 here means Grow later scales the element from 0.4 up to 1.
        StartScale = UnityEngine.Random.Range(InitialScaleMin, InitialScaleMax);
        CurrentScale = StartScale;
        transform.localScale = new Vector3(StartScale, StartScale, StartScale);
        ScaleTimer = 0f;

        StartMoveDirection = CreateRandomedStartingDir(-1f, 1f, InitialMinSpeed, InitialMaXSpeed);
        CurrentMoveDirection = StartMoveDirection;

        SlowDownStopWatch = new Warzone.Systems.Stopwatch();
        GrowStopWatch = new Warzone.Systems.Stopwatch();
        SpeedUpWatch = new Warzone.Systems.Stopwatch();

        WaitBeforeMovingCoroutine = StartCoroutine(Co_WaitBeforeMoving(count));

        // This registration is undone in ReachTargetPos, FireOnRelease and OnDestroy.
        MessengerHub.Instance.RegisterReceiver(this, MessageType.HideFloatyCurrencyIcon, HandleHideFloatyIcon);
    }

    private void HandleHideFloatyIcon(object[] obj)
    {
        // Stopping the delay first keeps it from later pushing an already released element back
        // into SlowDown.
        StopCoroutine(WaitBeforeMovingCoroutine);
        ReachTargetPos();
    }

    private void ShowSpriteForType(RewardType type)
    {
        foreach (RewardTypeToPrefabMapping typeToPrefab in RewardTypeIcons)
        {
            bool shouldBeActive = typeToPrefab.Type == type;
            typeToPrefab.IconGO.SetActive(shouldBeActive);
        }
    }

    /// <summary>
    /// Components are rolled in the given range and normalised, so the length comes only from the
    /// speed roll; (0.3, -0.4) normalises to (0.6, -0.8), and a speed of 1.3 gives (0.78, -1.04).
    /// </summary>
    private Vector2 CreateRandomedStartingDir(float minPos, float maxPos, float minSpeed, float maxSpeed)
    {
        Vector2 dir = new Vector2(UnityEngine.Random.Range(minPos, maxPos), UnityEngine.Random.Range(minPos, maxPos));
        float speedValue = UnityEngine.Random.Range(minSpeed, maxSpeed);
        Vector2 moveDir = dir.normalized * speedValue;
        return moveDir;
    }

    /// <summary>
    /// True only during SlowDown, Grow and GoToTarget; Update does nothing in the other phases, and
    /// IconRoot follows this value.
    /// </summary>
    private bool IsActive
    {
        get
        {
            return CurrentPhase != MovePhase.None && CurrentPhase != MovePhase.ReachedTarget;
        }
    }

    private IEnumerator Co_WaitBeforeMoving(int count)
    {
        yield return new WaitForSeconds(count * delayPerItem);
        CurrentPhase = MovePhase.SlowDown;
    }

    private void Update()
    {
        if (!IsActive)
        {
            return;
        }

        switch (CurrentPhase)
        {
            case MovePhase.SlowDown:
                SlowDown();
                break;
            case MovePhase.Grow:
                Grow();
                break;
            case MovePhase.GoToTarget:
                MoveFloaterToTarget();
                break;

            case MovePhase.None:
            default:
                return;
        }

        // The arrival test uses the step the phase just computed, so the element snaps to the
        // target once the remaining distance is no more than one step instead of overshooting;
        // during Grow the step is zero, so this holds only if it already sits on the target.
        float distFromTarget = (TargetPos - base.transform.position.ToVector2()).magnitude;
        bool hasReachedTarget = distFromTarget <= CurrentMoveDirection.magnitude;
        if (hasReachedTarget)
        {
            ReachTargetPos();
        }
        else
        {
            UpdatePosition();
        }
    }

    private void ReachTargetPos()
    {
        transform.position = TargetPos;
        CurrentPhase = MovePhase.ReachedTarget;

        MessengerHub.Instance.Unregister(this, MessageType.HideFloatyCurrencyIcon, HandleHideFloatyIcon);
        FireOnRelease();
    }

    /// <summary>
    /// Moves by one step, then rewrites the anchored z to -10 so the move cannot change the
    /// element's depth.
    /// </summary>
    private void UpdatePosition()
    {
        transform.position += CurrentMoveDirection.ToVector3();

        float depth = -10.0f;
        RectTransform.anchoredPosition3D = new Vector3(RectTransform.anchoredPosition.x, RectTransform.anchoredPosition.y, depth);
    }

    private void SlowDown()
    {
        SlowDownStopWatch.UpdateTime();
        // Velocity is the start vector scaled by the curve; with a curve value of 0.6, a start of
        // (0.78, -1.04) becomes (0.468, -0.624).
        float relativeProgress = SlowDownCurve.Evaluate(SlowDownStopWatch.TimePassedSinceStart / TimeWhenSlowDownReached);
        CurrentMoveDirection = StartMoveDirection * relativeProgress;

        if (SlowDownStopWatch.TimePassedSinceStart >= TimeWhenSlowDownReached)
        {
            // Zeroing the step here means no drift carries over into Grow.
            CurrentMoveDirection = Vector2.zero;
            CurrentPhase = MovePhase.Grow;
        }
    }

    private void Grow()
    {
        GrowStopWatch.UpdateTime();
        float scaleCurveValue = ScaleUpCurve.Evaluate(GrowStopWatch.TimePassedSinceStart / TimeWhenGrowFinished);
        // Interpolates from StartScale to 1 by the curve value: StartScale 0.4 with a curve value
        // of 0.5 gives 0.4 + 0.6 × 0.5 = 0.7.
        CurrentScale = (StartScale + (1f - StartScale) * scaleCurveValue);

        if (GrowStopWatch.TimePassedSinceStart >= TimeWhenGrowFinished)
        {
            CurrentScale = 1f;
            CurrentPhase = MovePhase.GoToTarget;
        }
        // Applied after the end check so that the last Grow frame lands on a scale of exactly 1.
        transform.localScale = new Vector3(CurrentScale, CurrentScale, CurrentScale);
    }

    private void MoveFloaterToTarget()
    {
        Vector2 floaterToTargetDist = TargetPos - transform.position.ToVector2();

        SpeedUpWatch.UpdateTime();
        // Speed grows with the curve along the fixed direction: a curve value of 0.5 with MaxSpeed
        // 5 gives a step of 2.5, and the clamp below matters only when the curve exceeds 1.
        CurrentMoveDirection = DistToTargetVector * SpeedUpCurve.Evaluate(SpeedUpWatch.TimePassedSinceStart / TimeWhenMaxSpeedReached) * MaxSpeed;

        if (CurrentMoveDirection.magnitude > MaxSpeed)
        {
            CurrentMoveDirection = CurrentMoveDirection.normalized * MaxSpeed;
        }
    }

    private void HandleCurrentPhaseChanged(MovePhase newPhase)
    {
        switch (newPhase)
        {
            case MovePhase.SlowDown:
                SlowDownStopWatch.Start(1f);
                break;
            case MovePhase.Grow:
                GrowStopWatch.Start(1f);
                break;
            case MovePhase.GoToTarget:
                // The direction is captured once, from the position where growth ended.
                DistToTargetVector = (TargetPos - transform.position.ToVector2()).normalized;

                SpeedUpWatch.Start(2f);
                break;

            case MovePhase.None:
            case MovePhase.ReachedTarget:
            default:
                break;
        }

        // This runs after every phase change, so entering ReachedTarget hides the icons.
        IconRoot.SetActive(IsActive);
    }

    #region IPoolable
    /// <summary>
    /// OnRelease is invoked without a null check, so it must be assigned before the element can
    /// arrive.
    /// </summary>
    public void FireOnRelease()
    {
        MessengerHub.Instance.Unregister(this, MessageType.HideFloatyCurrencyIcon, HandleHideFloatyIcon);
        OnRelease(this);
    }

    public GameObject GetRootObject()
    {
        return gameObject;
    }

    public virtual void Reset()
    {

    }
    #endregion

    /// <summary>
    /// Unregisters in case the object is destroyed while still listening.
    /// </summary>
    private void OnDestroy()
    {
        MessengerHub.Instance.Unregister(this, MessageType.HideFloatyCurrencyIcon, HandleHideFloatyIcon);
    }
}
