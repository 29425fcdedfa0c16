/*
 * Runs a popup that asks whether to skip the tutorial, as a small state machine. It moves from
 * WelcomeMsg to AreYouSure after one cancel, then to Skipping after a second cancel, which sends
 * the skip request to the backend. Each state change goes through UpdateContent, which sets the
 * texts, swaps the buttons for a spinner and stores the new state. On success the two lucky boxes
 * are shown one after the other. Finish then hides the popup and calls the callback from Show with
 * true when the player kept the tutorial. OK in either question state finishes at once without
 * skipping.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SkipTutorialPopupHandler : MonoBehaviour {
	public struct Config
	{
		public string OkButtonName;
		public string CancelButtonName;
		public string HeaderName;
		public string BodyContent;
		public bool ShowSpinner;
		public SkipState NewState;
	}

	public enum SkipState
	{
		WelcomeMsg,
		AreYouSure,
		Skipping,
		Finished
	}

	public Text TxtOkButtonName;
	public Text TxtCancelButtonName;
	public Text TxtHeaderName;
	public Text TxtBodyContent;

	public Button BtnOkButton;
	public Button BtnCancelButton;
	public GameObject Spinner;
	Action<bool> FinishAction;

	/// <summary>
	/// Set true when the skip request is sent and reset to false if it fails; Finish passes its
	/// negation, so the callback gets false after a successful skip.
	/// </summary>
	bool PlayerWantsToSkipTutorial;
	SkipState CurrentSkipState;

	public void Show(Config config, Action<bool> finishCallback)
	{
		gameObject.SetActive(true);
		PlayerWantsToSkipTutorial = false;
		UpdateContent(config);
		FinishAction = finishCallback;
	}

	void UpdateContent(Config config)
	{
		TxtOkButtonName.text = config.OkButtonName;
		TxtCancelButtonName.text = config.CancelButtonName;
		TxtHeaderName.text = config.HeaderName;
		TxtBodyContent.text = config.BodyContent;


		BtnOkButton.gameObject.SetActive(!config.ShowSpinner);
		BtnCancelButton.gameObject.SetActive(!config.ShowSpinner);
		Spinner.SetActive(config.ShowSpinner);

		CurrentSkipState = config.NewState;



	}

	void Finish()
	{
		CurrentSkipState = SkipState.Finished;
		gameObject.SetActive(false);
		// Show must have stored a callback before any path reaches Finish; it is called without a
		// null check.
		FinishAction(!PlayerWantsToSkipTutorial);
	}

	public void OnOkBtnClicked()
	{
		// In the Skipping and Finished states OK does nothing, so a running request can't be left
		// from this button.
		if (CurrentSkipState == SkipState.WelcomeMsg || CurrentSkipState == SkipState.AreYouSure)
		{
			PlayerWantsToSkipTutorial = false;
			Finish();
		}
	}

	public void OnCancelBtnClicked()
	{
		// Cancel is the skip button: the first press asks for confirmation and the second starts
		// the skip.
		if (CurrentSkipState == SkipState.WelcomeMsg)
		{
			Config newConfig = new Config()
			{
				OkButtonName = StringUtility.GetLocalizedString("ui_ChangedMyMind"),
				CancelButtonName = StringUtility.GetLocalizedString("ui_SkipItAlready"),
				HeaderName = StringUtility.GetLocalizedString("ui_Welcome"),
				BodyContent = StringUtility.GetLocalizedString("ui_Skip_TutorialMsg2"),
				ShowSpinner = false,
				NewState = SkipState.AreYouSure,
			};
			UpdateContent(newConfig);

		}
		else if (CurrentSkipState == SkipState.AreYouSure)
		{
			Config newConfig = new Config()
			{
				OkButtonName = StringUtility.GetLocalizedString("ui_ChangedMyMind"),
				CancelButtonName = StringUtility.GetLocalizedString("ui_SkipItAlready"),
				HeaderName = StringUtility.GetLocalizedString("ui_Skipping"),
				BodyContent = string.Empty,
				ShowSpinner = true,
				NewState = SkipState.Skipping,
			};
			UpdateContent(newConfig);
			// UpdateContent runs first so the spinner replaces both buttons before the request is
			// sent.
			SkipTutorial();
		}
	}

	public void SkipTutorial()
	{
		PlayerWantsToSkipTutorial = true;
		// A failed request returns the popup to AreYouSure with the buttons showing.
		BackendManager.Instance.SkipTutorial(HandleSkippedTutorial, (errorMsg) =>
		{
			PlayerWantsToSkipTutorial = false;
			UpdateContent(new Config()
			{
				OkButtonName = StringUtility.GetLocalizedString("ui_ChangedMyMind"),
				CancelButtonName = StringUtility.GetLocalizedString("ui_SkipItAlready"),
				HeaderName = StringUtility.GetLocalizedString("ui_Welcome"),
				BodyContent = StringUtility.GetLocalizedString("ui_Skip_TutorialMsg2"),
				ShowSpinner = false,
				NewState = SkipState.AreYouSure,
			});
		});
	}

	void HandleSkippedTutorial(luckyBoxInfo tutorialBoxContent, luckyBoxInfo platoonBoxContent)
	{
		StartCoroutine(Co_ShowBoxContents(tutorialBoxContent, platoonBoxContent));
	}

	IEnumerator Co_ShowBoxContents(luckyBoxInfo tutorialBoxContent, luckyBoxInfo platoonBoxContent)
	{
		bool finishedShowingTutorialBoxContent = false;
		bool finishedShowingPlatoonBoxContent = false;

		LuckyBoxProvider.Instance.ShowLuckyBoxAsync(tutorialBoxContent, () =>
		{
			finishedShowingTutorialBoxContent = true;
		});

		// Waits until the first box display reports done, then pauses one second before showing
		// the second box.
		yield return new WaitWhile(() => finishedShowingTutorialBoxContent == false);
		yield return new WaitForSeconds(1.0f);

		LuckyBoxProvider.Instance.ShowLuckyBoxAsync(platoonBoxContent, () =>
		{
			finishedShowingPlatoonBoxContent = true;
		});
		yield return new WaitWhile(() => finishedShowingPlatoonBoxContent == false);

		Finish();
	}
}
