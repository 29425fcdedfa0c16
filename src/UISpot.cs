/*
 * Id-tagged RectTransform holder; TMA_ShowIndicatorAtPos finds a spot by Id and places an
 * indicator at its RectTransform.
 */
using UnityEngine;
using System;

[System.Serializable]
public class UISpot : ElementWithId
{
    public RectTransform RectTransform;

    #region Override methods

    public override UnityEngine.Object GetObjectValue()
    {
        return RectTransform;
    }

    public override Type GetObjectType()
    {
        return typeof(RectTransform);
    }

    public override void SetObjectValue(UnityEngine.Object objRef)
    {
        // Any reference that is not a RectTransform, including a plain Transform, is stored as
        // null.
        RectTransform = objRef as RectTransform;
    }
    #endregion
}
