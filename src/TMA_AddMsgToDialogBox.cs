/*
 * Tutorial dialog action that builds an instructor-bot dialog config from the message and passes
 * it to AddNextStepMsg.
 */
using UnityEngine;

public class TMA_AddMsgToDialogBox : TMA_ShowDialogBoxForNUFStep
{
	protected override void ShowTextInDialogBox(string msg)
	{
		var config = DialogBoxContentConfig.CreateConfig(msg, TalkingHeadType.InstructorBot, HeadPos, DialogPos, CloseAfterRead_b, true);
		DialogUIHandler.Instance.AddNextStepMsg(config);
	}
}
