/*
 * Drives a timed dash of the entity toward its current attack target once the model's action state
 * becomes Dashing. StartDashing records the start point, computes an end point a set distance
 * short of where a ray meets the target, turns the attack handler toward the target and starts two
 * stopwatches. UpdateBehaviour then steps a small state machine from the wait, through the dash
 * and its end phase, to Finished. While dashing, the position moves linearly along the dash
 * vector, and its z component follows DashCurve scaled by DashCurveMaxHeight. The generic events
 * OnDashAlmostFinished and OnDashTargetReached fire along the way, and the "Dashing" generic flag
 * stays true for the whole dash.
 */
using Frontiers;
using UnityEngine;
using Warzone;
using Warzone.Systems;

public class EntityControlBehaviour_Dashing : EntityBehaviourBase<EntityController> {

    /// <summary>
    /// Phases UpdateBehaviour steps through for one dash; None and any unknown value fall into its
    /// default branch, which aborts the dash.
    /// </summary>
    public enum DashState
    {
        None,
        WaiteBeforeDash,
        Dash,
        EndOfDash,
        Finished,
    }

    /// <summary>
    /// Sampled with the dash's normalized progress to give the z offset, as a fraction of
    /// DashCurveMaxHeight.
    /// </summary>
    public AnimationCurve DashCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public AnimationCurve SpeedCurve = AnimationCurve.Linear(0,0,1,1);
    public float DashCurveMaxHeight;
    /// <summary>
    /// Distance per second; TotalDashTime divides the dash length by it, so a 6 unit dash at speed
    /// 3 takes 2 seconds.
    /// </summary>
    public float DashSpeed;
    public AttackHandler DashHandler;
    public float WaitTimeBeforeDash;
    /// <summary>
    /// Normalized dash progress at which OnDashAlmostFinished fires and the state moves to
    /// EndOfDash.
    /// </summary>
    public float EndOfDashTimeNormalized = 0.9f;
    /// <summary>
    /// Seconds spent in EndOfDash before OnDashTargetReached fires.
    /// </summary>
    public float FireTargetReachedTime = 0.2f;
    /// <summary>
    /// Seconds counted from entering EndOfDash that must also pass, together with the dash timer
    /// completing, before the dash finishes.
    /// </summary>
    public float WaitAfterTargetReached = 0.5f;
    /// <summary>
    /// Distance the end point stops short of the ray's hit point on the target.
    /// </summary>
    public float TargetPosOffset;

    /// <summary>
    /// Whether this timer is running gates all of UpdateBehaviour, so no state logic runs before
    /// StartDashing or after HandleDashTimeOver.
    /// </summary>
    private Stopwatch DashTimer;
    private Stopwatch WaitBeforeDashTimer;
    private Vector3 DashStartPos;
    private Vector3 DashEndPos;
    private bool FiredDashAlmostFinished = false;
    private bool FiredTargetReached = false;
    private float TimeInEndOfDashState = 0;
    private float TimeInFinish;

    private DashState CurrentDashState;

    public override string BehaviourId
    {
        get
        {
            return "Dashing";
        }
    }

    public Vector3 TotalDashVector {
        get {
            return DashEndPos - DashStartPos;
        }
    }

    public float TotalDashDistance {
        get {
            return TotalDashVector.magnitude;
        }
    }

    /// <summary>
    /// Length of the dash timer, in seconds, derived from the start and end points, so both must be
    /// set before it is read.
    /// </summary>
    private float TotalDashTime {
        get {
            return TotalDashDistance / DashSpeed;
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        // Dashes begin only through this subscription, and OnDestroyBehaviour removes it.
        Model.OnCurrentActionStateChanged += HandleDashStates;
        DashTimer = new Stopwatch();
        WaitBeforeDashTimer = new Stopwatch();

        CurrentDashState = DashState.None;
    }

    

    protected override void OnDestroyBehaviour()
    {
        base.OnDestroyBehaviour();
        FiredDashAlmostFinished = false;
        Model.OnCurrentActionStateChanged -= HandleDashStates;
    }

    private void HandleDashStates(EntityActionState newState)
    {
        switch (newState)
        {
            case EntityActionState.Dashing:
                {
                    StartDashing();
                    break;
                }
        }
    }

    private void StartDashing()
    {
        // Resets every per-dash counter and flag, so a repeated dash starts fresh from the
        // entity's current position.
        Model.GenericData.SetBool("Dashing", true);
        CurrentDashState = DashState.WaiteBeforeDash;
        DashStartPos = Model.OwnEntity.transform.position;
        DashEndPos = CalculateDashEndPosition();
        CalculateDashEndPosition();
        // The timer's duration is fixed here from the end point computed just above; the end point
        // has to be set first.
        DashTimer.Start(TotalDashTime);
        WaitBeforeDashTimer.Start(WaitTimeBeforeDash);
        FiredDashAlmostFinished = false;
        FiredTargetReached = false;
        TimeInEndOfDashState = 0;
        TimeInFinish = 0;

        // The handler is rotated about z by the signed angle between its up axis and the direction
        // from the handler to the target, so it faces the target.
        Vector3 LookAt = DashHandler.CurrentAttackTarget.transform.position - DashHandler.transform.position;
        float finalAngle = Warzone.Helper.VectorHelper.SignedAngleBetween(LookAt, DashHandler.transform.up);
        Debug.Log("Rotation is:" + finalAngle);
        DashHandler.SetLocalRotation(new Vector3(0,0, finalAngle));
    }

    /// <summary>
    /// Casts a 2D ray from the entity toward the target, with length equal to their distance, and
    /// takes the hit point on the target's own game object. The result is that hit point pulled
    /// back by TargetPosOffset along the ray: with the origin at (0,0), a hit at (10,0) and an
    /// offset of 2, it returns (8,0). If nothing is hit, it logs an error and returns Vector3.zero.
    /// </summary>
    private Vector3 CalculateDashEndPosition() {
        Vector2 originPos = Model.OwnEntity.transform.position;
        Vector2 targetPos = DashHandler.CurrentAttackTarget.transform.position;

        float distance = Vector3.Distance(originPos, targetPos);

        PhysicsHelper.RayWrapper ray = new PhysicsHelper.RayWrapper(new Ray2D(originPos, (targetPos - originPos)), distance);

        Vector3? posOnTarget = PhysicsHelper.GetCollisionPointWithGO(ray, DashHandler.CurrentAttackTarget.gameObject, PhysicsHelper.PhysicsType.Physics2D);

        if (!posOnTarget.HasValue)
        {
            PrintBehaviourMessage("Couldn't calculate target pos for dash!", LogType.Error);
            return Vector3.zero;
        }
        else {
            Vector3 collisionPointOnGoal = posOnTarget.Value;
            Vector3 DirectionToGoal = collisionPointOnGoal - originPos.ToVector3();
            Vector3 offSetFromTarget = DirectionToGoal.normalized * TargetPosOffset;
            Vector3 finalEndPos = originPos.ToVector3() + (DirectionToGoal - offSetFromTarget);
            return finalEndPos;
        }
    }

    /// <summary>
    /// Snaps the entity exactly onto DashEndPos, which also drops any curve height. Stopping the
    /// timer makes UpdateBehaviour idle until the next dash, and the Dashing flag is cleared.
    /// </summary>
    private void HandleDashTimeOver() {

        DashTimer.Stop();
        Model.OwnEntity.transform.position = DashEndPos;
        Model.GenericData.SetBool("Dashing", false);
    }
        
    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();

        // Covers the time before the first dash and after Finished, because HandleDashTimeOver
        // stops this timer.
        if (!DashTimer.IsRunning) {
            return;
        }

        switch (CurrentDashState)
        {
            // Only the wait timer is updated here, so the dash timer's progress stays where it is
            // until the Dash state begins.
            case DashState.WaiteBeforeDash:
                {
                    WaitBeforeDashTimer.UpdateTime();
                    CheckForTransitionToDash();
                    break;
                }

            case DashState.Dash:
                {
                    DashTimer.UpdateTime();
                    TranslateTowardsTarget();
                    CheckForTransitionToEndOfDash();
                    break;
                }

            // Keeps moving the entity until the dash timer completes, while it counts toward the
            // target-reached event and the finish.
            case DashState.EndOfDash:
                {
                    DashTimer.UpdateTime();
                    TranslateTowardsTarget();
                    CheckForFireTargetReached();
                    CheckForTransitionToFinish();
                    break;
                }
            case DashState.Finished: {
                    break;
                }
            // Any state without its own handling ends the dash at once, snapping the entity to the
            // end point.
            case DashState.None:
            default:
                {
                    PrintBehaviourMessage("Unhandled DashState: " + CurrentDashState.ToString(), LogType.Error);
                    AbortDash();
                    break;
                }
        }
    }

    /// <summary>
    /// Time is counted with Time.deltaTime from the first EndOfDash frame, and the event fires at
    /// most once per dash; with 0.2 it fires about 0.2 seconds after EndOfDash begins.
    /// </summary>
    private void CheckForFireTargetReached() {
        if (FiredTargetReached) {
            return;
        }

        TimeInEndOfDashState += Time.deltaTime;

        if (TimeInEndOfDashState >= FireTargetReachedTime) {
            Model.FireGenericEvent("OnDashTargetReached");
            FiredTargetReached = true;
        }
    }

    private void CheckForTransitionToDash() {
        if (WaitBeforeDashTimer.TimePastNormalized >= 1) {
            CurrentDashState = DashState.Dash;
        }
    }

    /// <summary>
    /// With a threshold of 0.9 and a 2 second dash, this triggers about 1.8 seconds after the Dash
    /// state starts.
    /// </summary>
    private void CheckForTransitionToEndOfDash() {
        if (DashTimer.TimePastNormalized >= EndOfDashTimeNormalized) {
            Model.FireGenericEvent("OnDashAlmostFinished");
            FiredDashAlmostFinished = true;
            CurrentDashState = DashState.EndOfDash;
        }
    }

    /// <summary>
    /// Both conditions are required. With a 2 second dash, a 0.9 threshold and a 0.5 wait, the
    /// timer completes about 0.2 seconds into EndOfDash, but the finish waits until 0.5 seconds
    /// have been counted.
    /// </summary>
    private void CheckForTransitionToFinish() {

        TimeInFinish += Time.deltaTime;

        if (DashTimer.TimePastNormalized >= 1 && TimeInFinish >= WaitAfterTargetReached)
        {
            HandleDashTimeOver();
            CurrentDashState = DashState.Finished;
        }
    }

    /// <summary>
    /// Offset equals the dash vector times the normalized progress, with z replaced by the curve
    /// height. At progress 0.5 with a vector of (4,2,0), the entity sits at start +
    /// (2,1,curve(0.5)*DashCurveMaxHeight).
    /// </summary>
    private void TranslateTowardsTarget()
    {
        Vector3 newPos = TotalDashVector * DashTimer.TimePastNormalized;
        newPos.z = DashCurve.Evaluate(DashTimer.TimePastNormalized) * DashCurveMaxHeight;
        Model.OwnEntity.transform.position = DashStartPos + newPos;
    }

    /// <summary>
    /// Ends the dash the same way a normal finish does: it snaps to the end point and the state
    /// becomes Finished.
    /// </summary>
    private void AbortDash() {
        HandleDashTimeOver();
        CurrentDashState = DashState.Finished;
    }
}
