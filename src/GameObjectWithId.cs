/*
 * Id-tagged GameObject holder; TMA_SetGameObjectActiveState finds entries by Id to reach the
 * referenced object.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GameObjectWithId : ElementWithId
{
    #region Fields
    public GameObject GameObject;
    #endregion

    #region Override methods

    public override UnityEngine.Object GetObjectValue()
    {
        return GameObject;
    }

    public override Type GetObjectType()
    {
        return typeof(GameObject);
    }

    public override void SetObjectValue(UnityEngine.Object objRef)
    {
        // Any object that is not a GameObject becomes null here.
        GameObject = objRef as GameObject;
    }
    #endregion
}
