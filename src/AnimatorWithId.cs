/*
 * Id-tagged Animator holder whose overrides let generic code read, type-check and assign it.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AnimatorWithId : ElementWithId
{
    #region Fields

    public Animator Animator;

    #endregion

    #region Override methods

    public override UnityEngine.Object GetObjectValue()
    {
        return Animator;
    }

    public override Type GetObjectType()
    {
        return typeof(Animator);
    }

    public override void SetObjectValue(UnityEngine.Object objRef)
    {
        // The as cast stores null when objRef is null or is not an Animator.
        Animator = objRef as Animator;
    }
    #endregion
}
