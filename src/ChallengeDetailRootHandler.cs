using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Detail panel for one event. The prize section is shown only when the event is not the player's
/// current one.
/// </summary>
public class ChallengeDetailRootHandler : MonoBehaviour
{
	[SerializeField] private ChallengeButtonHandler eventInfoRoot;
	// event info start
	[SerializeField] private Text challengeNameTF;
	[SerializeField] private Text gameModeTF;
	[SerializeField] private Button joinButton; // it is waiting for all the other elements - we only show it if not current event
	[SerializeField] private Text joinCostTF;
	[SerializeField] private Button fightButton; // this is going to have fight text
	// prize start
	// progress bar - missions completed - (set in challenge progress handler)
	// prizes
	[SerializeField] private GameObject prizesRoot;
	[SerializeField] private CrateContentInfoHandler minimumPrizeDisplay;
	[SerializeField] private CrateContentInfoHandler maximumPrizeDisplay;
	// one time reward
	[SerializeField] private GameObject oneTimeRewardField;
	[SerializeField] private Text oneTimeRewardAmount;
	[SerializeField] private Text oneTimeRewardName;
	[SerializeField] private Image oneTimeRewardIcon;
    [SerializeField] private Image challengeImg;

	public GameObject SpecialRuleGroupRoot;
	public SpecialRuleUIElemets SpecialRulesElements;

	// internal data
	private CurrentChallengeEvent currentChallenge;
	private ChallengeEventData selectedEvent;

	/// <summary>
	/// Initialise the specified data. Populate based on the information in the data object.
	/// </summary>
	/// <param name="data">Data.</param>
	public void Initialise(CurrentChallengeEvent currentChallenge, ChallengeEventData selectedEvent, bool bIsCurrent)
	{
		this.currentChallenge = currentChallenge;
		this.selectedEvent = selectedEvent;
		// The literal "none" marks an event without a special rule. Any other id must exist in the
		// rule dictionary, or the indexer below throws.
		bool hasSpecialRule = this.selectedEvent.specialRuleID != "none";

		// set the toggling buttons based on whether this is a current event or not
		UpdateButtonStates(bIsCurrent);
        //challenge image
        if(!string.IsNullOrEmpty(selectedEvent.imgURL)){
            UIManager.instance.LoadSpriteFromServerOrCache(challengeImg, selectedEvent.imgURL);
        }
		SpecialRuleGroupRoot.SetActive(hasSpecialRule);
		if (hasSpecialRule)
		{
			SpecialRuleData ruleData = GlobalAppData.instance.specialMatchRuleDatas[this.selectedEvent.specialRuleID];
			if (string.IsNullOrEmpty(ruleData.iconId))
			{
				// With no icon id, the icon is hidden. It is never re-enabled here, so a panel
				// reused for a later rule that has an icon keeps it hidden.
				SpecialRulesElements.ImgIcon.gameObject.SetActive(false);
			}
			else
			{
				SpecialRulesElements.ImgIcon.sprite = GlobalAppData.instance.GetUnitIcon(ruleData.iconId);
			}
			SpecialRulesElements.TxtBody.text = ruleData.GetLocalizedRuleDesciption();
		}

		if (bIsCurrent)
		{
			eventInfoRoot.gameObject.SetActive(true);
			eventInfoRoot.Initialise(selectedEvent, null);
			prizesRoot.SetActive(false);
		}
		else
		{
			eventInfoRoot.gameObject.SetActive(false);
			prizesRoot.SetActive(true);
			DisplayPrizeInfo();
		}
	}

	/// <summary>
	/// Updates the button states.
	/// </summary>
	private void UpdateButtonStates(bool bIsCurrent)
	{
		//inactive challenge
		if (TimeHelper.TimeIsInFuture(TimeHelper.ParseStringToTime(this.selectedEvent.startDate)))
		{
			this.joinButton.gameObject.SetActive(false);
		}
		// not in a challenge so turn on the join buttons
		else if(currentChallenge == null)
		{
			joinButton.gameObject.SetActive(true);
			Debug.Log("Turn on");

			// set the join amount
			if (BackendManager.Instance.IsFree(selectedEvent))
			{
				joinCostTF.text = StringUtility.GetLocalizedString("free");
			}
			else
			{
				joinCostTF.text = selectedEvent.entryCostHC.ToString();
			}
		}
		// already in a challenge so turn off the join buttons
		else
		{
			joinButton.gameObject.SetActive(false);
			Debug.Log("Turn off");
		}

		// no matter whether in a challenge or not set the play button off if not the current event
		fightButton.gameObject.SetActive(bIsCurrent);
	}

	/// <summary>
	/// Need to be able to disable the join button while the backend call is still taking place.
	/// </summary>
	/// <param name="bActive">If set to <c>true</c> b active.</param>
	public void ActivateJoinButton(bool bActive)
	{
		joinButton.interactable = bActive;
	}

	/// <summary>
	/// Displaies the prize info.
	/// </summary>
	private void DisplayPrizeInfo()
	{
		// ---------------------
		// PRIZE NAME PART
		// ---------------------
		if (challengeNameTF != null)
		{
			challengeNameTF.text = (selectedEvent == null ? string.Empty : StringUtility.GetLocalizedString(selectedEvent.name));
		}

		// ---------------------
		// GAME MODE PART
		// ---------------------
		if (gameModeTF != null)
		{
			// if we are playing random game types then just show "Random"
			if (selectedEvent.gameModes.Contains(":"))
			{
				gameModeTF.text = StringUtility.GetLocalizedString("random");
			}
			else
			{
				gameModeTF.text = StringUtility.GetLocalizedString(selectedEvent.gameModes);
			}

		}

		// ---------------------
		// MINIMUM PRIZE PART
		// ---------------------
		// first prize is always the minimum
		rewardData minReward = GlobalAppData.instance.rewardDictionary[selectedEvent.rewardList[0]];

		// Rewards whose type is not "lb" show an empty crate.
		StoreCrateData minCrate = new StoreCrateData();
		if (minReward.type == "lb")
		{
			minCrate = BackendManager.Instance.getCrateInfo(minReward.itemID, GlobalAppData.instance.getArenaLevel());
		}

		// initialise
		minimumPrizeDisplay.Initialise(minCrate);

		// ---------------------
		// MAXIMUM PRIZE PART
		// ---------------------
		int index = selectedEvent.rewardList.Length;
		rewardData maxReward = GlobalAppData.instance.rewardDictionary[selectedEvent.rewardList[index - 1]];

		StoreCrateData maxCrate = new StoreCrateData();
		if (maxReward.type == "lb")
		{
			maxCrate = BackendManager.Instance.getCrateInfo(maxReward.itemID, GlobalAppData.instance.getArenaLevel());
		}

		// initialise
		maximumPrizeDisplay.Initialise(maxCrate);

		// ---------------------
		// ONE TIME PRIZE PART
		// ---------------------
		// display the one time reward if there is one
		if (BackendManager.Instance.CanGetOneTimeReward(selectedEvent) && !string.IsNullOrEmpty(selectedEvent.oneTimeReward))
		{
			rewardData oneTimeReward = GlobalAppData.instance.rewardDictionary[selectedEvent.oneTimeReward];

			if (oneTimeReward != null)
			{
				oneTimeRewardField.SetActive(true);
				RewardUIConfig rewardConfig = GlobalAppData.instance.getIconAndNameForReward(oneTimeReward);
				oneTimeRewardIcon.sprite = rewardConfig.icon;
				oneTimeRewardName.text = rewardConfig.name;
				oneTimeRewardAmount.text = "x" + oneTimeReward.amount;
			}
			else
			{
				oneTimeRewardField.SetActive(false);
			}
		}
		else
		{
			oneTimeRewardField.SetActive(false);
		}
	}
}
