/*
 * Moves its GameObject from its current position to a target over a set time, shaping progress
 * with LerpCurve and snapping to the target when the timer runs out.
 */
using Warzone.Systems;

using UnityEngine;

public class PositionLerper : MonoBehaviour
{
    private Vector3 TargetPosition;
    private Vector3 StartingPosition;

    private Stopwatch LerpTimer;
    public AnimationCurve LerpCurve;

    private Vector3 LerpDirection
    {
        get
        {
            return ( TargetPosition - StartingPosition ).normalized;
        }
    }

    private Vector3 LerpTotalDistance
    {
        get
        {
            return TargetPosition - StartingPosition;
        }
    }

    private bool Lerping
    {
        get
        {
            // False before the first LerpToPosition call, when no timer exists.
            return LerpTimer != null ? LerpTimer.IsRunning : false;
        }
    }

    public void LerpToPosition(Vector3 targetPos, float lerpTime)
    {
        TargetPosition = targetPos;
        StartingPosition = transform.position;
        LerpTimer = new Stopwatch();
        LerpTimer.Start(lerpTime);
        LerpTimer.OnTimeIsUp += FinishLerp;
    }

    private void Update()
    {
        if ( !Lerping )
        {
            return;
        }

        LerpTimer.UpdateTime();
        // The curve maps normalized time to the fraction of the total offset covered.
        var curveEvaluationToCurrentTime = LerpCurve.Evaluate(LerpTimer.TimePastNormalized);
        transform.position = StartingPosition + LerpTotalDistance * curveEvaluationToCurrentTime;
    }

    private void FinishLerp()
    {
        LerpTimer.OnTimeIsUp -= FinishLerp;
        LerpTimer.Stop();
        // Snapping guarantees the exact target even if the curve does not end at 1.
        transform.position = TargetPosition;
    }
}
