/*
 * Displays one achievement row in the achievement popup (icon, name, description, progress, reward
 * amounts, medals) and lets the player claim a step that is ready. Initialise must run before
 * anything else, because Setup and the click handler both read CurrentData and Handler. A claim
 * asks the achievement collector to collect the current step and marks it as collected. It then
 * reads the achievement's refreshed info and reloads the user profile, redraws the row through
 * SetupForData, and flies the old reward amounts into the header. Visibility of the bar, claim
 * button, completed marker and rewards always comes from the four Show properties.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementDisplayHandler : MonoBehaviour {

	[SerializeField] private Image icon;
	[SerializeField] private Text nameTF;
	[SerializeField] private Text descriptionTF;

	[SerializeField] private GameObject ProgressBarGO;
	[SerializeField] private Image ProgressBarForeground;
	[SerializeField] private Text ProgressStatusText;

	[SerializeField] private GameObject ClaimButtonGO;
	[SerializeField] private List<MedalsGOMapping> MedalsPerLevelMapping;

	[SerializeField] private GameObject CompletedGO;

	[SerializeField]
	private Text RewardHCAmount;
	[SerializeField]
	private Text RewardXPAmount;
	[SerializeField]
	private GameObject RewardGroupGO;

	[SerializeField]
	private GameObject LoadingSpinner;

	[SerializeField]
	private Transform HCpos, XPpos;

	private AchievementInfo CurrentData;

	private AchievementPopupHandler Handler;

	/// <summary>
	/// The three states are: not collectable and not completed shows the progress bar; collectable
	/// but not completed shows the claim button; completed shows only the completed marker. Rewards
	/// stay visible in both unfinished states.
	/// </summary>
	private bool ShowProgressBar {
		get {
			return !CurrentData.CanCollect && !CurrentData.Completed;
		}
	}

	private bool ShowClaimButton {
		get {
			return CurrentData.CanCollect && !CurrentData.Completed;
		}
	}

	private bool ShowCompleteText {
		get {
			return CurrentData.Completed;
		}
	}

	private bool ShowRewards {
		get {
			return !CurrentData.Completed;
		}
	}

	public void Initialise(AchievementPopupHandler handler, AchievementInfo data) {
		CurrentData = data;
		Handler = handler;
		Setup();
	}

	/// <summary>
	/// Used after a successful claim to redraw with refreshed data while keeping the Handler set by
	/// Initialise.
	/// </summary>
	private void SetupForData(AchievementInfo data) {
		CurrentData = data;
		Setup();
	}

	private void Setup() {
		icon.sprite = GlobalAppData.instance.GetIconAtFolder("AchievementIcons", CurrentData.IconID);
		nameTF.text = CurrentData.Name;
		descriptionTF.text = CurrentData.Description;

		LoadingSpinner.SetActive(false);

		ProgressBarForeground.fillAmount = CurrentData.ProgressNormalized;
		// Shows raw counts, e.g. "3 / 10", while the bar uses the normalized value.
		ProgressStatusText.text = CurrentData.CurrentProrgess + " / " + CurrentData.ProgressTarget;

		RewardGroupGO.SetActive(ShowRewards);

		RewardHCAmount.text = CurrentData.RewardHCAmount.ToString();
		RewardXPAmount.text = CurrentData.RewardXPAmount.ToString();

		// For a completed achievement, the last mapping entry is used whatever CurrentStep holds.
		// With four mappings that is index 3.
		int stepToShow = CurrentData.CurrentStep;
		if( CurrentData.Completed ) {
			stepToShow = MedalsPerLevelMapping.Count - 1; // the medal level depends on the Count, regarding that it would be too little otherwise
		}

		//disable everything first
		foreach( var MedalGO in MedalsPerLevelMapping[MedalsPerLevelMapping.Count - 1].MedalGOs ) {
			MedalGO.SetActive(false);
		}

		//enable the correct ones
		foreach( var medal in MedalsPerLevelMapping[stepToShow].MedalGOs ) {
			medal.SetActive(true);
		}

		ProgressBarGO.SetActive(ShowProgressBar);

		ClaimButtonGO.SetActive(ShowClaimButton);
		CompletedGO.SetActive(ShowCompleteText);
	}

	/// <summary>
	/// Before the request, the spinner is shown, the bar, button and rewards are hidden, and both
	/// popup and global UI input are blocked, so the claim button can't be pressed again while the
	/// request is pending.
	/// </summary>
	public void OnCollectRewardClicked() {

		LoadingSpinner.SetActive(true);
		ProgressBarGO.SetActive(false);
		ClaimButtonGO.SetActive(false);
		RewardGroupGO.SetActive(false);
		Handler.SetInteractable(false);
		UIManager.instance.SetUIInteractionState(false);

		// The first delegate runs when the collection succeeds, the second when it fails.
		AchievementDataCollectorHandler.Instance.CollectStepForElement(CurrentData.TrackedElement, CurrentData.CurrentStep, delegate {

			//save our last step to the activated ones so that we dont collect it twice
			AchievementDataCollectorHandler.Instance.SetCollectStepForElement(CurrentData.TrackedElement, CurrentData.CurrentStep);

			//get the updated data from our data collector
			achievementData adata = GlobalAppData.instance.achievementDataList.Find(x => x.trackedElement == CurrentData.TrackedElement);
			AchievementInfo updatedData = AchievementDataCollectorHandler.Instance.GetAchievementInfoForElement(adata);

			Handler.SetInteractable(false);

			//those values were set BEFORE the call, which may have already set a new data object so we need our old dataobject for the display
			int currentXPAmount = CurrentData.RewardXPAmount;
			int currentHCAmount = CurrentData.RewardHCAmount;

			// Only a successful profile fetch stores the profile, refreshes the header, re-enables
			// UI and camera, redraws the row and plays the reward flights from XPpos and HCpos.
			GlobalAppData.instance.GetBackendManager().GetUserData(delegate (bool success, ProfileData profile) {

				if( success ) {
					//refresh and update everything
					GlobalAppData.instance.playerProfile = profile;
					UIManager.instance.RefreshHeader();

					//Setup UI
					Handler.ShowAchievementIndicator();
					UIManager.instance.SetUIInteractionState(true);
					UIManager.instance.SetCameraActivationState(true);
					SetupForData(updatedData);

					//Display reward things
					UIManager.instance.GiveHeaderXP(currentXPAmount, XPpos.position);
					UIManager.instance.GiveHeaderHC(currentHCAmount, HCpos.position);
				}

			});

		}, delegate {

			// On failure, CurrentData is unchanged, so the same Show rules restore the row as it
			// was before the click, and input is re-enabled.
			LoadingSpinner.SetActive(false);
			ProgressBarGO.SetActive(ShowProgressBar);
			ClaimButtonGO.SetActive(ShowClaimButton);
			RewardGroupGO.SetActive(ShowRewards);
			Handler.SetInteractable(true);
			UIManager.instance.SetUIInteractionState(true);

		});

	}
}
