/*
 * Tutorial action that creates an indicator at a UI spot found by Id and registers it with the
 * controller under its own Id.
 */
using UnityEngine;

public class TMA_ShowIndicatorAtPos : TutorialMatchActionBase
{
    #region Properties

    public string UISpotId_s
    {
        get;
        set;
    }

    public string IndicatorId_s
    {
        get;
        set;
    }

    #endregion

    #region Override Methods

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);
        UISpotId_s = mapping.GetStringAt(0);
        IndicatorId_s = mapping.GetStringAt(1);
    }

    public override void Activate()
    {
        // Find yields null for an unknown spot Id, and reading RectTransform then throws.
        RectTransform rt = Controller.UISpots.Find(x => x.Id == UISpotId_s).RectTransform;
        IndicatorUIElement ind = IngameUI.Instance.CreateIndicatorAtPos(rt);
        Controller.AddIndicatorInfo(IndicatorId_s, ind);
        MarkActionAsFinished();
    }
    #endregion
}
