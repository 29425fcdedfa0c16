/*
 * Tutorial action that localizes a message Id and shows it as an overlay through the controller's
 * tutorial UI handler, finishing immediately rather than waiting for dismissal.
 */
using UnityEngine;

public class TMA_ShowOverlayMessage : TutorialMatchActionBase
{
    #region Properties

    public string MessageId_s
    {
        get;
        set;
    }
    #endregion

    #region Override Methods

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);
        // Field 0 holds the localization key.
        MessageId_s = mapping.GetStringAt(0);
    }

    public override void Activate()
    {
        base.Activate();
        string locString = StringUtility.GetLocalizedString(MessageId_s);
        Controller.TutorialUIHandler.ShowTutorialOverlayMessage(locString);
        MarkActionAsFinished();
    }
    #endregion
}
