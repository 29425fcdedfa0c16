/*
 * Tutorial action that sets the active state of a GameObject, found by Id in the controller's
 * list.
 */
using UnityEngine;

public class TMA_SetGameObjectActiveState : TutorialMatchActionBase
{
    #region Properties

    public string GameObjectId_s
    {
        get;
        set;
    }

    public bool NewActiveState_b
    {
        get;
        set;
    }

    #endregion

    #region Override Methods

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);
        GameObjectId_s = mapping.GetStringAt(0);
        // Field 1 is true for any nonzero float.
        NewActiveState_b = mapping.GetBoolAt(1);
    }

    public override void Activate()
    {
        base.Activate();
        // The Id must match an entry; otherwise Find yields null and reading GameObject throws.
        GameObject go = Controller.ReferencedGameObjects.Find(x => x.Id == GameObjectId_s).GameObject;
        go.SetActive(NewActiveState_b);
        MarkActionAsFinished();
    }

    #endregion
}
