/*
 * Fills a challenge button from the player's current challenge and a challenge event definition,
 * then forwards the event id to a click handler supplied by the caller. Both Initialise overloads
 * fetch the current challenge asynchronously. The first looks up the event definition by the
 * current challenge's id, and the second uses the definition it is given. The callback runs
 * UpdateButton, which decides whether the shown event is the one in progress and then refreshes
 * info, lock state and price. The bLocked value computed during that refresh later gates OnClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeButtonHandler : MonoBehaviour {

	[SerializeField]
	private GameObject challengeInProgressRoot;

	[SerializeField]
	private Text challengeNameTF;

	[SerializeField]
	private Text winCounterTF;

	[SerializeField]
	private SpriteFillAnimationHandler SpriteFillHandler;

	[SerializeField]
	private Image winCounterRadial;

	[SerializeField]
	private GameObject livesDisplayRoot;

	[SerializeField]
	private Image[] livesDisplay;

	[SerializeField]
	private GameObject LockedDisplay;

	[SerializeField]
	private Text lockedTF;

	[SerializeField]
	private Text currentSCRewardAmountTF;

	[SerializeField]
	private Text currentCardRewardAmountTF;

	[SerializeField]
	private Text nextSCRewardAmountTF;

	[SerializeField]
	private Text nextCardRewardAmountTF;

	[SerializeField]
	private Text gameModeTF;

	[SerializeField]
	private GameObject priceDisplay;

	[SerializeField]
	private Text priceTF;

	[SerializeField]
	private Text timerTF;

	[SerializeField]
	private ChallengeProgressBarHandler progressBar;

    public SpecialRuleUIElemets SpecialRuleElements;
    
    /// <summary>
    /// Stays false until UpdateLockedDisplay has run, so a click before the challenge callback
    /// arrives is passed through.
    /// </summary>
    private bool bLocked;

	private CurrentChallengeEvent currentChallenge;
	private ChallengeEventData challengeData;

	private Action<string> onClickFunc;
	private bool bIsCurrentChallenge;

    public void Initialise(Action<string> onClick) {
		onClickFunc = onClick;
		BackendManager.Instance.MyChallengeManager.GetCurrentChallenge(true, delegate(CurrentChallengeEvent challenge) {
			this.currentChallenge = challenge;
			// An id that is missing from the dictionary leaves challengeData null. In that case
			// the button is never treated as the current challenge.
			challengeData = this.currentChallenge == null ? null : GlobalAppData.instance.challengeEventDataDictionary.GetValueOrNull(currentChallenge.challengeEventID);
			UpdateButton (false);
		});
	}

	public void Initialise(ChallengeEventData eventData, Action<string> onClick){
		onClickFunc = onClick;
		BackendManager.Instance.MyChallengeManager.GetCurrentChallenge (false, delegate(CurrentChallengeEvent challenge) {
			this.currentChallenge = challenge;
			this.challengeData = eventData;
			UpdateButton(false);
		});
	}

	/// <summary>
	/// A challenge counts as current only when both objects exist and the ids compare equal with
	/// string.Compare. bForce is handed on to DisplayChallengeInfo.
	/// </summary>
	void UpdateButton(bool bForce)
	{
		// check if this is my current event challenge or one I can buy into
		bIsCurrentChallenge = currentChallenge != null && challengeData != null && string.Compare (currentChallenge.challengeEventID, challengeData.uniqueID) == 0;

		DisplayChallengeInfo (bForce);
		UpdateLockedDisplay ();
		UpdateCostDisplay ();
	}

	void DisplayChallengeInfo(bool bForce)
	{
        // Unity's equality operator reports a destroyed component as null. A backend callback that
        // arrives after the button was destroyed therefore does nothing.
        if (this == null)
        {
            return;
        }

		if (challengeNameTF != null) {
			challengeNameTF.text = challengeData == null ? string.Empty : StringUtility.GetLocalizedString(challengeData.name);
		}

		if (challengeInProgressRoot != null) 
		{
			// bForce shows the in-progress panel, including lives and progress, even when this
			// event is not the current one.
			if (bForce || bIsCurrentChallenge) {
				challengeInProgressRoot.SetActive (true);
				UpdateChallengeEventDescriptions ();
				UpdateLivesDisplay ();
			} else {
				challengeInProgressRoot.SetActive (false);
			}
		}

		//display rewards
		if (currentSCRewardAmountTF != null && currentChallenge != null && challengeData != null && bIsCurrentChallenge) {
			// The reward at index matchesWon is the one currently earned. With 2 wins,
			// rewardList[2] is current and rewardList[3] is next. At the last entry, next equals
			// current and both differences show "+ 0".
			var reward = GlobalAppData.instance.rewardDictionary [challengeData.rewardList [currentChallenge.matchesWon]];
			var nextReward = new rewardData ();

			if (challengeData.rewardList.Length > currentChallenge.matchesWon +1) {
				nextReward = GlobalAppData.instance.rewardDictionary [challengeData.rewardList [(currentChallenge.matchesWon+1)]];
			}else {
				nextReward = reward;
			}

			// Crate contents depend on the player's arena level, so the same reward id can show
			// different amounts.
			var crate = BackendManager.Instance.getCrateInfo (reward.itemID, GlobalAppData.instance.getArenaLevel ());
			currentSCRewardAmountTF.text = crate.scMax.ToString();
			currentCardRewardAmountTF.text = crate.cardCount.ToString();
			
			var nextCrate= BackendManager.Instance.getCrateInfo (nextReward.itemID, GlobalAppData.instance.getArenaLevel ());
			nextSCRewardAmountTF.text = "+ " + (nextCrate.scMax - crate.scMax).ToString();
			nextCardRewardAmountTF.text = "+ " + (nextCrate.cardCount - crate.cardCount).ToString();
		}

		//display timer
		if (timerTF != null)
		{
			var serverTime = GlobalAppData.instance.GetServerTime();

			// With no definition, the first event in challengeEventList whose preview-to-end
			// window contains the server time is adopted. It is stored in challengeData, so the
			// game mode, price and the id passed by OnClick all use it afterwards.
			if(this.challengeData == null) {
				foreach (var cData in GlobalAppData.instance.challengeEventList)
				{
					var cStartDate = TimeHelper.ParseStringToTime(cData.previewDate, true);
					var cEndDate = TimeHelper.ParseStringToTime(cData.endDate, true);
					
					if (serverTime >= cStartDate && serverTime <= cEndDate)
					{
						challengeData = cData;
						break;
					}
				}
			}

			if (this.challengeData == null) {
				this.timerTF.gameObject.SetActive(false);
				// Returning here also skips the game mode and special rule section below.
				return;
			}

			var startDate = TimeHelper.ParseStringToTime(this.challengeData.startDate, true);
			var endDate = TimeHelper.ParseStringToTime(this.challengeData.endDate, true);
				
			// Before the start date the countdown runs to the start. From then on it runs to the
			// end date.
			if(serverTime < startDate) {
				this.timerTF.text = StringUtility.GetLocalizedString("startsIn") + " " + TimeHelper.GetRemainingTimeString(startDate);
			}else {
				this.timerTF.text = StringUtility.GetLocalizedString("endsIn") + " " + TimeHelper.GetRemainingTimeString(endDate);
			}
		}
		
		if (this.challengeData != null)
		{
			if (this.gameModeTF != null)
			{
				// A gameModes value containing a colon shows the localized "random" label. Any
				// other value is used directly as the localization key.
				if (this.challengeData.gameModes.Contains(":"))
				{
					gameModeTF.text = StringUtility.GetLocalizedString ("random");
				}
				else
				{
					gameModeTF.text = StringUtility.GetLocalizedString (this.challengeData.gameModes);
				}
			}
            // The literal "none" is the marker for a challenge without a special rule.
            bool hasSpecialRule = this.challengeData.specialRuleID != "none";
            if (hasSpecialRule)
            {
                // The description text is only written when ImgIcon is assigned. An empty iconId
                // hides the icon but still sets the description.
                if (SpecialRuleElements.ImgIcon != null)
                {
                    var ruleData = GlobalAppData.instance.specialMatchRuleDatas[challengeData.specialRuleID];
                    if (string.IsNullOrEmpty(ruleData.iconId))
                    {
                        SpecialRuleElements.ImgIcon.gameObject.SetActive(false);
                    }
                    else
                    {
                        SpecialRuleElements.ImgIcon.sprite = GlobalAppData.instance.GetUnitIcon(ruleData.iconId);
                    }
                    
                    SpecialRuleElements.TxtBody.text = ruleData.GetLocalizedRuleDesciption();
                }
            }else
            {
                if (SpecialRuleElements.ImgIcon != null)
                {
                    SpecialRuleElements.ImgIcon.gameObject.SetActive(false);
                    SpecialRuleElements.TxtBody.text = StringUtility.GetLocalizedString("no_special_rule");
                }
            }
		}	
	}

	void UpdateLockedDisplay()
	{
		if (LockedDisplay != null)
		{
			LockedDisplay.SetActive (false);

			// The button is locked when the player's level is below the challenge unlock level.
			// For example, level 4 with a requirement of 5 is locked, and the message is formatted
			// with "5".
			int unlockPlayerLevel = GlobalAppData.instance.GetPlayerLevelInfo ().playerLevel;
			int challengeRequiredLevel = GlobalAppData.instance.globalVariableDictionary.challengeUnlockLevel ();
			bLocked = unlockPlayerLevel < challengeRequiredLevel;

			if(bLocked) {
				LockedDisplay.SetActive (true);
				if(lockedTF != null) {
					lockedTF.text = string.Format (StringUtility.GetLocalizedString ("clan_LockedMessage"), challengeRequiredLevel.ToString ());
				}
			}
		}
	}

	void UpdateCostDisplay()
	{
		if (priceDisplay != null)
		{
			// No price is shown for the event already in progress or when no event is known.
			// Otherwise it shows "free" or the entry cost in HC.
			if (bIsCurrentChallenge || challengeData == null) {
				priceDisplay.SetActive (false);		
			} else {
				priceDisplay.SetActive (true);
				if (BackendManager.Instance.IsFree(challengeData)) {
					priceTF.text = StringUtility.GetLocalizedString ("free");
				} else {
					priceTF.text = challengeData.entryCostHC.ToString ();				
				}
			}
		}
	}

	/// <summary>
	/// Only reached from DisplayChallengeInfo while the in-progress panel is shown.
	/// </summary>
	void UpdateChallengeEventDescriptions()
	{
		var spriteFillPercent = 0f;
        
		int challengeBonusRewardWins = 0;
		if (currentChallenge != null) 
		{
			challengeBonusRewardWins = currentChallenge.matchesWon;
			RewardUIConfig uiConfig = null;
            int bonusRewardAt = 0;
            int bonusRewardAmount = 0;
			// A one-time bonus appears on the progress bar only while the backend reports it can
			// still be earned and an id is set. Otherwise the bar gets a zero position, null
			// config and zero amount.
			if (BackendManager.Instance.CanGetOneTimeReward(challengeData) && !string.IsNullOrEmpty(challengeData.oneTimeReward)) 
			{
				// get reward UI config
				var reward = GlobalAppData.instance.rewardDictionary [challengeData.oneTimeReward];
				if (reward != null) {
					uiConfig = GlobalAppData.instance.getIconAndNameForReward (reward);
                    bonusRewardAt = challengeData.oneTimeRewardAtWin;
                    bonusRewardAmount = reward.amount;
				}
			}
            
			if (progressBar != null) {
				if (uiConfig != null) {
					// The bar's maximum is rewardList.Length - 1, so 8 rewards give a maximum of 7
					// wins.
					progressBar.Initialise (challengeData.rewardList.Length - 1, currentChallenge.matchesWon, bonusRewardAt, uiConfig, bonusRewardAmount);
				} else {
					progressBar.Initialise (challengeData.rewardList.Length - 1, currentChallenge.matchesWon, 0, null, 0);
				}
			}
		}

		if (winCounterTF != null) {
			winCounterTF.text = currentChallenge == null ? "0" : challengeBonusRewardWins.ToString ();
		}

		if(SpriteFillHandler != null){
			var maxWon = GlobalAppData.instance.challengeEventDataDictionary[currentChallenge.challengeEventID].maxWins;
			// The float casts avoid integer division. For example, 3 wins of 12 gives 0.25, and
			// zero wins skip the fill animation.
			spriteFillPercent = (float)challengeBonusRewardWins/(float)maxWon;

			if(spriteFillPercent > 0 )
			{
				SpriteFillHandler.ShowAnimatedFill (spriteFillPercent);
			}
		}
	}

	void UpdateLivesDisplay()
	{
		if (bIsCurrentChallenge) {
			if (livesDisplayRoot != null) {
				livesDisplayRoot.SetActive (true);
				// The value is 3 minus remainingLives, and that many icons from the start of
				// livesDisplay are shown. With remainingLives 1, icons 0 and 1 are active.
				var remainingliveCount = 3 - currentChallenge.remainingLives;
				for (int i = 0; i < livesDisplay.Length; i++) {
					livesDisplay [i].gameObject.SetActive (remainingliveCount > i);
				}
			}
		} else {
			if (livesDisplayRoot != null) {
				livesDisplayRoot.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Does nothing while locked. Without an event definition, the handler receives null instead of
	/// an id.
	/// </summary>
	public void OnClick()
	{
		if (bLocked)
			return;
		
		if (onClickFunc != null) {
			if (challengeData != null) {
				onClickFunc (challengeData.uniqueID);
			} else {
				onClickFunc (null);
			}
		}
	}
}
