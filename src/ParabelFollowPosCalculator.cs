/*
 * Computes positions along an arc from a start point to a target point over time. The ground
 * position moves linearly at a fixed speed, and an AnimationCurve scaled by a height factor lifts
 * it along one chosen axis. Setup must be called with a Config before CalculateNewPosition, which
 * takes elapsed time and reports when the target is reached.
 */
using UnityEngine;

public class ParabelFollowPosCalculator
{
    private Config CurrentConfig;

    public struct Result
    {
        public Vector3 NewPos;
        public Vector3 NewPosMappedToGround;
        public Vector3 NewPosHeightOnly;
        public bool ReachedTarget;
    }

    public enum HeightAxis
    {
        x, y, z
    }

    public class Config
    {
        public Vector3 StartPos;
        public Vector3 TargetPos;
        public AnimationCurve PositionCurve;
        public float PosHeightFactor;
        public float TravelMinDistance;
        public float TravelSpeed;
        public HeightAxis HeightAxis;
    }

    private float TotalDistanceToTargetLocation
    {
        get
        {
            return ( CurrentConfig.TargetPos - CurrentConfig.StartPos ).magnitude;
        }
    }

    private Vector3 TravelVectorToLocation
    {
        get
        {
            return CurrentConfig.TargetPos - CurrentConfig.StartPos;
        }
    }

    /// <summary>
    /// Distance divided by speed; 10 units at speed 5 take 2 seconds.
    /// </summary>
    private float TotalTimeToReachTargetLocation
    {
        get
        {
            return 1.0f / CurrentConfig.TravelSpeed * TotalDistanceToTargetLocation;
        }
    }

    public void Setup(Config config)
    {
        CurrentConfig = config;
    }

    public Result CalculateNewPosition(float travelTimePassed)
    {
        var result = new Result();

        // Normalized progress clamped to 1; on a 2-second trip, 1 second passed gives 0.5 and 3
        // seconds gives 1.
        var travelPosition = Mathf.Min( travelTimePassed / TotalTimeToReachTargetLocation, 1.0f );
        var minDistanceFactor = EvaluateMinDistanceFactor();
        var newPosHeightValue = CurrentConfig.PositionCurve.Evaluate( travelPosition ) * CurrentConfig.PosHeightFactor * minDistanceFactor;

        result.NewPosMappedToGround = CalculateNewGroundPosition( travelPosition );
        var newPos = result.NewPosMappedToGround;
        result.NewPosHeightOnly = Vector3.zero;
        // NewPosHeightOnly keeps just the lifted axis (ground value plus height), with the other
        // components zero.
        switch (CurrentConfig.HeightAxis)
        {
            case HeightAxis.x: 
                result.NewPosHeightOnly = new Vector3(newPosHeightValue + result.NewPosMappedToGround.x, 0.0f, 0.0f);
                newPos.x = result.NewPosHeightOnly.x;
                break;
            case HeightAxis.y:
                result.NewPosHeightOnly = new Vector3(0.0f, newPosHeightValue + result.NewPosMappedToGround.y, 0.0f);
                newPos.y = result.NewPosHeightOnly.y;
                break;
            case HeightAxis.z: 
                // On the z axis the height is subtracted, lifting toward negative z.
                result.NewPosHeightOnly = new Vector3(0.0f, 0.0f, -newPosHeightValue + result.NewPosMappedToGround.z);
                newPos.z = result.NewPosHeightOnly.z;
                break;
        }

        result.NewPos = newPos;
        result.ReachedTarget = travelPosition >= 1.0f;

        return result;
    }

    private Vector3 CalculateNewGroundPosition(float travelTimeNormalized)
    {
        Vector3 newPosition = CurrentConfig.StartPos + TravelVectorToLocation * travelTimeNormalized;

        return newPosition;
    }

    /// <summary>
    /// Scales the arc down for trips no longer than TravelMinDistance by the squared distance
    /// ratio: 2 units with a minimum of 4 gives 0.25, and a minimum of 0 disables scaling.
    /// </summary>
    private float EvaluateMinDistanceFactor()
    {
        if ( CurrentConfig.TravelMinDistance == 0.0f )
        {
            return 1.0f;
        }

        var minDistanceFactor = TotalDistanceToTargetLocation <= CurrentConfig.TravelMinDistance
            ? TotalDistanceToTargetLocation * TotalDistanceToTargetLocation / ( CurrentConfig.TravelMinDistance * CurrentConfig.TravelMinDistance )
            : 1.0f;

        return minDistanceFactor;
    }
}
