/*
 * Holds one recipient's range-tracking settings: enter and leave callbacks, a facing arc measured
 * from a rotation transform, and flags that request visibility and aggro-block tests.
 */
using System;
using UnityEngine;

public struct RangeTrackRecipientInfo
{
    public Action<Entity> OnEnterRangeCallback;
    public Action<Entity> OnLeaveRangeCallback;

    public float ArcSize;
    public float ArcSizeHalfed;

    public bool TestForVisibility;
    public bool TestForAggroblock;

    public Transform RotationRootTransform;

    public RangeTrackRecipientInfo(float arcSize, Transform rotRefTrans, 
        Action<Entity> onEnterCb, Action<Entity> onLeaveCb, bool testForVis = false, bool testForLandmarks = false)
    {
        OnEnterRangeCallback = onEnterCb;
        OnLeaveRangeCallback = onLeaveCb;

        ArcSize = arcSize;

        ArcSizeHalfed = ArcSize / 2.0f;

        RotationRootTransform = rotRefTrans;

        TestForVisibility = testForVis;
        TestForAggroblock = testForLandmarks;
    }

    /// <summary>
    /// An arc of 0 or less, or of 360 or more, counts as a full circle.
    /// </summary>
    public bool HasLimitedArc
    {
        get {
            return this.ArcSize > 0.0f && this.ArcSize < 360.0f;
        }
    }

}
