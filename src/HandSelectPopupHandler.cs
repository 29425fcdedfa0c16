/*
 * Lets the player browse their saved hands in tabs, create a new hand by copying the one on
 * screen, and commit a different current hand. Tab clicks only change what is displayed and record
 * the pending choice in changeHandTo. OnSelectClicked writes that choice to the profile, saves to
 * the server and refreshes the deck screen. playerHands is the profile's own list, so hands
 * created here change the profile right away.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HandSelectPopupHandler : MonoBehaviour
{

	[SerializeField] private Button[] handTabs;
	[SerializeField] private Button[] createHandTabs;
	[SerializeField] private HandDisplayHandler handDisplay;
	[SerializeField] private Text deckDisplay;


	private List<HandData> playerHands;

	private int oldHandPos;
	/// <summary>
	/// -1 means no tab has been picked since the popup opened.
	/// </summary>
	private int changeHandTo = -1;

	public void Initialise()
	{
		gameObject.SetActive(true);

		playerHands = GlobalAppData.instance.playerProfile.hands;
		oldHandPos = GlobalAppData.instance.playerProfile.currentHand;
		showDeck(oldHandPos);
	}

	private void showDeck(int deckNumber)
	{
		UpdateHandElements(deckNumber);
		InitialiseHandTabs(deckNumber);
		// The label is 1-based with two digits: index 2 shows "03".
		deckDisplay.text = (deckNumber + 1).ToString("00");
	}

	private void InitialiseHandTabs (int currentSelected)
	{
		//cycle all deck buttons and change active if they have a general
		//change that one to be interactable = false;
		bool hasSetFirstLockedTab = false;
		// handTabs and createHandTabs are read by the same index, so both arrays must be at least
		// this long. With two filled hands, four tabs and hand 0 selected, tab 1 is selectable,
		// tab 2 becomes the one usable create tab and tab 3 is a disabled create tab.
		for (int i = 0; i < handTabs.Length; i++)
		{
			if (currentSelected == i)
			{
				setDeckTab (i, true);
			}
			else
			{
				if (i < playerHands.Count)
				{
					if (GlobalAppData.instance.playerProfile.hands[i].unitIDs != null)
					{
						setDeckTab (i, false);
					}
					else
					{
						if (!hasSetFirstLockedTab)
						{
							setLockedTab(i, true);
							hasSetFirstLockedTab = true;
						}
						else
						{
							setLockedTab(i, false);
						}
					}
				}
				else
				{
					if (i == playerHands.Count)
					{
						if (!hasSetFirstLockedTab)
						{
							setLockedTab(i, true);
						}
						else
						{
							setLockedTab(i, false);
						}
					}

					if (i > playerHands.Count)
					{
						setLockedTab(i, false);
					}
				}
			}
		}
	}

	private void setDeckTab (int index, bool selected)
	{
		handTabs[index].gameObject.SetActive (true);
		handTabs[index].interactable = !selected;
		createHandTabs[index].gameObject.SetActive(false);
	}

	private void setLockedTab (int index, bool active)
	{
		handTabs[index].gameObject.SetActive (false);
		createHandTabs[index].gameObject.SetActive(true);
		createHandTabs[index].interactable = active;
	}

	private void UpdateHandElements(int currentSelected)
	{
	 	handDisplay.Initialise (playerHands[currentSelected], null, null, null, null);
	}

	public void SelectTab(int index)
	{
		changeHandTo = index;
		showDeck(changeHandTo);
	}

	public void CreateNewHand(int index)
	{
        int currentHandIndex = (changeHandTo < 0) ? oldHandPos : changeHandTo;
        // A new hand is appended, so it lands at index only when index equals playerHands.Count,
        // which is the one create tab past the list that can be usable.
        if (index >= playerHands.Count)
		{
            HandData newHand = new HandData(playerHands[currentHandIndex]);
            GlobalAppData.instance.playerProfile.hands.Add(newHand);
		}
        else if (GlobalAppData.instance.playerProfile.hands[index].unitIDs == null)
        {
            HandData newHand = new HandData(playerHands[currentHandIndex]);
            playerHands[index] = newHand;
        }
        else
        {
            Debug.LogError("TRYING TO OVERWRITE AN EXISTING DECK (this should not happen yet)");
        }

		SelectTab(index);
	}

	private void UpdateServerCallback(bool bSuccess)
	{
	}

	public void OnSelectClicked()
	{
		// Closing without a change, or after reselecting the original hand, saves nothing.
		if (changeHandTo >= 0 && changeHandTo != oldHandPos)
		{
			GlobalAppData.instance.ChangeHandIndex(changeHandTo);
            GlobalAppData.instance.SaveProfileToServer(UpdateServerCallback);
			UIManager.instance.ReInitialiseDeckScreen();
		}
		gameObject.SetActive(false);
	}
}
