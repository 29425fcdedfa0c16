/*
 * Drives the challenges popup, which switches between a list of challenges open at server time and
 * a detail panel for one event. Initialise asks the challenge manager for the player's current
 * challenge. In its callback it picks the detail view when there is one and the list otherwise.
 * Clicking a list entry or pressing back, join or fight moves through ToggleScreenState. A
 * successful join reloads currencies, reports the spend, resets the ended-popup flag and calls
 * Initialise again so the view shows the new challenge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesPopupHandler : MonoBehaviour
{
	[SerializeField] private GameObject eventListRoot;
	[SerializeField] private ChallengeDetailRootHandler eventDetailRoot;
	[SerializeField] private ChallengeButtonHandler eventInfoRoot;
	[SerializeField] private ScrollRect scroller;
	[SerializeField] private RectTransform scrollContent;
	[SerializeField] private ChallengeButtonHandler scrollerEntry;

	/// <summary>
	/// The uninitialised value lets Initialise force a rebuild, because ToggleScreenState ignores a
	/// request for the state it is already in.
	/// </summary>
	private enum screenState
	{
		uninitialised,
		challengeList,
		challengeDetails
	}

	// internal data
	private screenState currentState;
	private CurrentChallengeEvent currentChallenge;
	private ChallengeEventData selectedEvent;
	/// <summary>
	/// Hard currency spent by the latest join attempt, 0 when the event is free;
	/// JoinChallengeCallback reports it with challengeID.
	/// </summary>
	private int hcCost;
	private string challengeID;

	public void Initialise()
	{
		gameObject.SetActive(true);
		currentState = screenState.uninitialised;

		// Neither panel changes until this callback runs and picks a view.
		BackendManager.Instance.MyChallengeManager.GetCurrentChallenge(true, (challenge) =>
		{
			currentChallenge = challenge;
			if (currentChallenge != null)
				selectedEvent = GlobalAppData.instance.challengeEventDataDictionary[currentChallenge.challengeEventID];
			else
				selectedEvent = null;

			screenState newState = currentChallenge == null ? screenState.challengeList : screenState.challengeDetails;
			ToggleScreenState(newState);
		});
	}

	#region button callback functions

	private void ToggleScreenState(screenState state)
	{
		// A repeated request for the current state returns here, so pressing back while already on
		// the list does not rebuild it.
		if (state == currentState)
			return;

		currentState = state;
		switch (currentState)
		{
		case screenState.challengeList:
			InitialiseChallengeList();
			break;
		case screenState.challengeDetails:
			InitialiseChallengeDetails();
			break;
		}
	}

	private void InitialiseChallengeList()
	{
		eventListRoot.SetActive(true);
		eventDetailRoot.gameObject.SetActive(false);

		PopulateScrollingList();
	}

	private void InitialiseChallengeDetails()
	{
		eventListRoot.SetActive(false);
		eventDetailRoot.gameObject.SetActive(true);

		// The detail panel shows the fight button and event info when the selected event is the
		// one the player is in, and the prizes otherwise.
		eventDetailRoot.Initialise(currentChallenge, selectedEvent, IsSelectedEventTheCurrentEvent());
	}

	/// <summary>
	/// Populates the scrolling list.
	/// </summary>
	private void PopulateScrollingList()
	{
		// Entries from an earlier population are destroyed first so the list is not duplicated.
		ClearList();

		// populate the list with valid challenges
		foreach (var challenge in GlobalAppData.instance.challengeEventList)
		{
			// check date to see if valid
			DateTime startDate = TimeHelper.ParseStringToTime(challenge.previewDate, true);
			DateTime endDate = TimeHelper.ParseStringToTime(challenge.endDate, true);
			DateTime currentTime = GlobalAppData.instance.GetServerTime();
			// Both bounds are inclusive and the window opens at the preview date, not the start
			// date. An event that previews on day 1 and ends on day 7 is listed from day 1 through
			// day 7, and the detail panel hides join until its start date.
			if (currentTime >= startDate && currentTime <= endDate)
			{
				ChallengeButtonHandler challengeDetails = Instantiate(scrollerEntry);
				challengeDetails.transform.SetParent(scrollContent, false);
				challengeDetails.Initialise(challenge, OnEventClick);
			}
		}
	}

	private void OnEventClick(string id)
	{
		// The entry passes the event id, which must be a key of challengeEventDataDictionary.
		selectedEvent = GlobalAppData.instance.challengeEventDataDictionary[id];
		ToggleScreenState(screenState.challengeDetails);
	}
	#endregion

	#region ONBUTTON

	public void OnButtonPress(string cmd)
	{
		switch (cmd)
		{
		case "back":
			ToggleScreenState(screenState.challengeList);
			break;
		case "join":
			AttemptToJoinChallenge();
			break;
		case "fight":
			AttemptToStartMatch();
			break;
		}
	}

	/// <summary>
	/// Attempts to join challenge.
	/// </summary>
	private void AttemptToJoinChallenge()
	{
		if (selectedEvent == null)
		{
			Debug.LogWarning("Attempting to join a challenge event, but one has not been selected");
			return;
		}

		MatchRuleConfig customRules = new MatchRuleConfig();
		bool validProfile = true;
		// A null result means the event has no matching rule, and the profile then counts as
		// valid.
		SpecialRuleData rulesData = GlobalAppData.instance.specialMatchRuleDatas.GetValueOrNull(selectedEvent.specialRuleID);
		if (rulesData != null)
		{
			customRules.Setup(rulesData);

			validProfile = customRules.ProfileValidForChallenge();
		}

		// free if the inital challenge, otherwise they are already in so we are just grabbing the top up rewards
		if (BackendManager.Instance.IsFree(selectedEvent) && validProfile)
		{
			// Join stays disabled until JoinChallengeCallback runs, and that method enables it
			// again only on failure.
			eventDetailRoot.ActivateJoinButton(false);
			BackendManager.Instance.JoinChallenge(selectedEvent, JoinChallengeCallback);
			hcCost = 0;
		}
		else
		{
			// An invalid profile, free or not, stops here with the rule's refusal message before
			// any currency check.
			if (!validProfile)
			{
				GlobalAppData.instance.popupManagerInstance.AddPopup(new PopupData
				{
					bCancel = false,
						headerText = StringUtility.GetLocalizedString("Err_header"),
						bodyText = rulesData.GetLocalizedUnableToJoingChallengeMsg()
				});
				return;
			}

			// not free, so work out if they have enough hard currency
			int playerHardCurrency = (int)GlobalAppData.instance.playerProfile.hardCurrency;

			// player doesn't have enough HC?
			if (playerHardCurrency < selectedEvent.entryCostHC)
			{
				// Cancel is allowed so ChallengePurchaseFailCallback can tell a confirm, which
				// opens the store, from a dismissal.
				PopupData popUp = new PopupData();
				popUp.bCancel = true; //allow cancel
				popUp.headerText = StringUtility.GetLocalizedString("Err_header");
				popUp.bodyText = StringUtility.GetLocalizedString("Popup_TextOutOfCredits");
				popUp.callback = ChallengePurchaseFailCallback;
				if (GlobalAppData.instance != null)
				{
					GlobalAppData.instance.ShowPopup(popUp);
				}
				return;
			}
			else
			{
				hcCost = selectedEvent.entryCostHC;
				eventDetailRoot.ActivateJoinButton(false);
				BackendManager.Instance.JoinChallenge(selectedEvent, JoinChallengeCallback);
			}

		}
		// This line is reached only when a join call was made; the early returns leave challengeID
		// as it was.
		challengeID = selectedEvent.uniqueID;
	}

	private void JoinChallengeCallback(bool bSuccess)
	{
		if (!bSuccess) // Failure
		{
			PopupData popUp = new PopupData();
			popUp.bCancel = true; //allow cancel
			popUp.headerText = StringUtility.GetLocalizedString("Err_header");
			popUp.bodyText = "Unable to join challenge";
			popUp.callback = ChallengePurchaseFailCallback;
			if (GlobalAppData.instance != null)
			{
				GlobalAppData.instance.ShowPopup(popUp);
			}
			eventDetailRoot.ActivateJoinButton(true);
		}
		else
		{
			//update player's appdata
			AlmeliaUtility.ReloadCurrencies();
			BackendManager.Instance.SendTransactionData("hc", hcCost, challengeID);

			//reset challenge ended popup
			PlayerPrefs.SetInt("challengeEndedShowen", 0);

			// Running Initialise again fetches the challenge the player has now joined and
			// switches to its detail view.
			Initialise();
		}
	}

	private void ChallengePurchaseFailCallback(bool bConfirm)
	{
		if (bConfirm)
		{
			UIManager.instance.GotToStoreAndViewCurrencyBundles();
			Close();
		}
	}

	/// <summary>
	/// Attempts to start match.
	/// </summary>
	public void AttemptToStartMatch()
	{
		// Nothing happens when the player has no current challenge or no event is selected.
		if (currentChallenge != null && selectedEvent != null)
		{
			MatchRuleConfig customRules = new MatchRuleConfig();
			bool validProfile = true;
			SpecialRuleData rulesData = GlobalAppData.instance.specialMatchRuleDatas.GetValueOrNull(selectedEvent.specialRuleID);
			if (rulesData != null)
			{
				customRules.Setup(rulesData);

				validProfile = customRules.ProfileValidForMatch();
			}

			if (validProfile)
			{
				// For example, an event with 3 max lives and 1 remaining starts the match with 2
				// lives lost.
				int livesLost = selectedEvent.maxLives - currentChallenge.remainingLives;
				GameManager.Instance.StartChallenge(selectedEvent, currentChallenge.matchesWon, livesLost);
			}
			else
			{
				GlobalAppData.instance.popupManagerInstance.AddPopup(new PopupData()
				{
					headerText = StringUtility.GetLocalizedString("Err_header"),
						bodyText = rulesData.GetLocalizedUnableToStartMatchMsg(),
						bCancel = false
				});
			}
		}
	}

	/// <summary>
	/// Close this popup.
	/// </summary>
	public void Close()
	{
		ClearList();
		gameObject.SetActive(false);
	}
	#endregion

	/// <summary>
	/// work out if we are in a challenge
	/// </summary>
	/// <returns><c>true</c>, if already in challenge was currented, <c>false</c> otherwise.</returns>
	private bool IsSelectedEventTheCurrentEvent()
	{
		bool ret = false;
		if (currentChallenge != null)
		{
			// The result is true only when the player is in a challenge and it is the selected
			// event.
			ret = String.Compare(selectedEvent.uniqueID, currentChallenge.challengeEventID) == 0;
		}

		return ret;
	}

	/// <summary>
	/// Clears the scroll rect list.
	/// </summary>
	private void ClearList()
	{
		int childCount = scrollContent.transform.childCount;
		if (childCount > 0)
		{
			// destroy all the children objects to make space for the new items
			for (int i = childCount - 1; i >= 0; i--)
			{
				// Destroy removes the objects at the end of the frame, so the backward walk by
				// index reaches each child once.
				Destroy(scrollContent.gameObject.transform.GetChild(i).gameObject);
			}
		}
	}
}
