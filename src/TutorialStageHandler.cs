/*
 * One tutorial stage: on Awake it fills its dialog with the localized textID message, blocks a
 * scroller and dims a button to 0.2 alpha; disabling restores the scroller and full alpha.
 */
using UnityEngine;

public class TutorialStageHandler : MonoBehaviour {

	public string buttonID;

	[SerializeField]
	private string textID;
	[SerializeField]
	private TutorialDialogueBoxHandler textBox;
		[SerializeField]
	private ScrollRectEx scrollerToBlock;

	[SerializeField]
	private CanvasGroup buttonToAlpha;

	void Awake()
	{
		if(textBox != null)
		{
			textBox.SetupForSingleMessage(StringUtility.GetLocalizedString(textID));
		}
		if(scrollerToBlock != null)
		{
			scrollerToBlock.enabled = false;
		}
		if(buttonToAlpha != null)
		{
			buttonToAlpha.alpha = 0.2f;
		}
	}

	void OnDisable()
	{
		if(scrollerToBlock != null)
		{
			scrollerToBlock.enabled = true;
		}
		if(buttonToAlpha != null)
		{
			buttonToAlpha.alpha = 1f;
		}
	}
}
