/*
 * Tutorial action that shows a localized instructor-bot dialog box and stays unfinished until the
 * dialog handler reports that the message is finished.
 */
using UnityEngine;
using System;

public class TMA_ShowDialogBoxForNUFStep : TutorialMatchActionBase
{
    /// <summary>
    /// Enum forms of HeadPos_i and DialogPos_i, cached in Initialize and used to build the dialog
    /// config.
    /// </summary>
    protected ContentHorizontalPosition HeadPos;
    protected DialogBoxPosition DialogPos;

    #region Properties

    public string DialogId_s
    {
        get;
        set;
    }

    public int HeadPos_i
    {
        get;
        set;
    }

    public int DialogPos_i
    {
        get;
        set;
    }

    public bool CloseAfterRead_b
    {
        get;
        set;
    }

    #endregion

    #region Override Methods

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);
        DialogId_s = mapping.Elements[0].String;
        HeadPos_i = mapping.GetIntAt(1);
        // The int is cast without a range check, so a value outside the enum is kept as it is.
        HeadPos = (ContentHorizontalPosition)HeadPos_i;
        DialogPos_i = mapping.GetIntAt(2);
        DialogPos = (DialogBoxPosition)DialogPos_i;
        CloseAfterRead_b = mapping.GetBoolAt(3);
    }

    public override void Activate()
    {
        string locString = StringUtility.GetLocalizedString(DialogId_s);
        // Subscribing before showing means a finish raised during ShowDialogBox still reaches the
        // handler; Finished is not set here.
        DialogUIHandler.Instance.OnCurrentDialogMessageFinished += HandleDialogFinished;
        ShowTextInDialogBox(locString);
    }

    protected virtual void ShowTextInDialogBox(string msg)
    {
        DialogBoxContentConfig config = DialogBoxContentConfig.CreateConfig(msg, TalkingHeadType.InstructorBot, HeadPos, DialogPos, CloseAfterRead_b, true);
        DialogUIHandler.Instance.ShowDialogBox(config);
    }

    #endregion

    #region Private methods

    protected void HandleDialogFinished()
    {
        // Unsubscribing first stops the handler from firing again for later dialogs.
        DialogUIHandler.Instance.OnCurrentDialogMessageFinished -= HandleDialogFinished;
        MarkActionAsFinished();
    }

    #endregion
}
