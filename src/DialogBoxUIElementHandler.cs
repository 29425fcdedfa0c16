/*
 * A concrete dialog box that handles taps. A tap while the text is still typing shows the whole
 * message at once. A tap on a finished message unsubscribes the tap handler and hands this box to
 * DialogUIHandler for the next step.
 */
using UnityEngine;

public class DialogBoxUIElementHandler : DialogBoxElementBase
{
    protected override string GetTabToContinueLocalizedText()
    {
        return StringUtility.GetLocalizedString(MSG_CONTINUE_LOCA_ID);
    }

    protected override void HandleTouch()
    {
        if (!IsFinished)
        {
            SkipTextAnimation();
        }
        else
        {
            HandleCurrentMsgFinished();
        }
    }

    private void HandleCurrentMsgFinished()
    {
        OnScreenClick -= HandleTouch;
        DialogUIHandler.Instance.ProcessNextStep(this);
    }
}
