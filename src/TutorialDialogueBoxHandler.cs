/*
 * Configures a dialog box to show a single instructor message on the left, with tap info on and no
 * tap-to-continue text.
 */
using UnityEngine;

public class TutorialDialogueBoxHandler : DialogBoxElementBase {

	public void SetupForSingleMessage(string msg)
	{
		DialogBoxContentConfig cfg = new DialogBoxContentConfig()
		{
			Message = msg,
			DialogPosition = DialogBoxPosition.SpecifiedUIPos,
			HeadPosition = ContentHorizontalPosition.Left,
			HeadType = TalkingHeadType.InstructorBot,
			IsLastMsg = true,
			ShowTapInfo = true
		};

		Setup(cfg);
	}
	protected override string GetTabToContinueLocalizedText()
	{
		return string.Empty;
	}
	/// <summary>
	/// A touch while the text is still animating skips the animation; the handler unsubscribes
	/// after its first touch.
	/// </summary>
	protected override void HandleTouch ()
	{
		if(IsFinished == false)
		{
			SkipTextAnimation();
		}
		OnScreenClick -= HandleTouch;
	}

}
