/*
 * Popup that shows one clan's details and member ladder, and offers join, edit or leave depending
 * on the player's relation to that clan. Initialise fills the labels, chooses the buttons, shows
 * the popup and asks GlobalAppData for the ladder. The ladder arrives later in DisplayLadder,
 * which also hides the loading display. Edit hands the clan to ClanCreatePopup in edit mode, and
 * role updates for the clan on screen re-run Initialise from ClanData.Current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanInfoPopup : MonoBehaviour, IClosablePopup
{
	int medalsRequired = 0;

	[SerializeField]
	Text clanNameTF;
	[SerializeField]
	Text clanDescriptionTF;
	[SerializeField]
	Text clanRankTF;
	[SerializeField]
	Text clanTrophiesTF;
	[SerializeField]
	Text clanTrophiesNeededTF;
	[SerializeField]
	Text membersCountTF;

	[SerializeField]
	Image clanEmblem;

	[SerializeField]
	Text clanTypeTF;

	[SerializeField]
	Button joinButton;
	[SerializeField]
	Button editButton;
    [SerializeField]
    Button leaveButton;

	[SerializeField]
	Transform scrollerContent;

	[SerializeField]
	GameObject ladderLoadingDisplay;

	[SerializeField]
	LeaderboardDisplayHandler ladderEntryPrefab;

	[SerializeField]
	ClanCreatePopup clanPreferencesPopup;

	ClanData data;

	Action<string> joinFunction;
	Action<bool> editClanCallback;

    void Awake()
    {
        GlobalAppData.instance.OnClanChanges += OnClanChanges;
    }

    void OnDestroy()
    {
        if (GlobalAppData.instance != null)
        {
            GlobalAppData.instance.OnClanChanges -= OnClanChanges;

        }
    }
	/// <summary>
	/// Keeps the edit callback, then goes through the main overload with bCanJoin false and no join
	/// function.
	/// </summary>
	public void Initialise(ClanData data, Action<bool> editClanCallback)
	{
		this.editClanCallback = editClanCallback;
		Initialise(data);
	}

	/// <summary>
	/// data must not be null. bCanJoin chooses between the join and leave buttons, and JoinFunction
	/// is needed for join to do anything.
	/// </summary>
	public void Initialise(ClanData data, bool bCanJoin = false, Action<string> JoinFunction = null)
	{
		this.data = data;

		joinFunction = JoinFunction;

		ladderLoadingDisplay.SetActive(true);


		medalsRequired = data.minTrophies;

		clanNameTF.text = data.clanName;

		clanDescriptionTF.text = data.clanDescription;
		// A rank of 0 or less is shown as a dash.
		clanRankTF.text = (data.rank > 0) ? data.rank.ToString() : "-";
		clanTrophiesTF.text = data.trophies.ToString();
		clanTrophiesNeededTF.text = data.minTrophies.ToString();

		clanEmblem.sprite = ClanData.GetClanEmblem(data.emblemID);

		membersCountTF.text = data.playerCount.ToString() + " / " + data.maxPlayerCount;

		clanTypeTF.text = (data.isPrivate) ? StringUtility.GetLocalizedString("clan_private") : StringUtility.GetLocalizedString("clan_open");

		// Buttons appear only when the player has no clan or this is their own clan. Join follows
		// bCanJoin, leave is its opposite, and edit needs the changeClanSettings privilege. For
		// any other clan all three are hidden.
		if (string.IsNullOrEmpty(GlobalAppData.instance.playerProfile.clanID) || data.clanID == GlobalAppData.instance.playerProfile.clanID)
		{
			joinButton.gameObject.SetActive(bCanJoin);

			editButton.gameObject.SetActive(data.DoIHavePrivilege(ClanPrivilege.changeClanSettings));
            leaveButton.gameObject.SetActive(!bCanJoin);
		}
		else
		{
			joinButton.gameObject.SetActive(false);
			editButton.gameObject.SetActive(false);
            leaveButton.gameObject.SetActive(false);
		}

		gameObject.SetActive(true);

		// The ladder loads asynchronously, and the loading display switched on above stays on
		// until DisplayLadder runs.
		GlobalAppData.instance.RequestClanLeaderboard(data.clanID, DisplayLadder);
	}

	void DisplayLadder(List<LadderEntry> leaderboard)
	{
		int childCount = scrollerContent.childCount;

		if (childCount > 0)
		{
			for (int i = childCount - 1; i >= 0; i--)
			{
				Destroy(scrollerContent.GetChild(i).gameObject);
			}
		}

		if (leaderboard != null)
		{
			// boardCopy is the same list, so Sort reorders the caller's list and writes positions
			// into its entries. Positions are 1-based in the order LadderEntry's comparison gives.
			List<LadderEntry> boardCopy = leaderboard;
			boardCopy.Sort();
			int pos = 1;
			for (int i = 0; i < boardCopy.Count; i++)
			{
				LadderEntry ladderEntry = boardCopy[i];
				ladderEntry.position = pos;
				pos++;

				LeaderboardDisplayHandler item;
				item = Instantiate<LeaderboardDisplayHandler>(ladderEntryPrefab);
				item.Initialise(ladderEntry, this, true);
				item.gameObject.transform.SetParent(scrollerContent);
				item.gameObject.transform.localPosition = Vector3.zero;
				item.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}

		ladderLoadingDisplay.SetActive(false);

	}

	public void OnButtonPress(string cmd)
	{
		switch (cmd)
		{
			case "close": ClosePopup();
				break;
			case "join":
				// With no join function the button does nothing. Otherwise the player needs at
				// least minTrophies, and the popup closes only after a join is sent.
				if (joinFunction != null)
				{
					if (GlobalAppData.instance.playerProfile.trophies >= data.minTrophies)
					{
						joinFunction(data.clanID);
						gameObject.SetActive(false);
					}
					else
					{
						ShowNotEnoughMedalsPopup();
					}
				};
				break;
			case "edit":
				// The edit popup is opened first, and then this popup closes itself through the
				// close command.
				clanPreferencesPopup.gameObject.SetActive(true);
				clanPreferencesPopup.InitialiseForEdit(data, editClanCallback);
				OnButtonPress("close");
				break;
			default:
				break;
		}
	}

	private void ShowNotEnoughMedalsPopup()
	{
		PopupData popupData = new PopupData
		{
			bCancel = false,
			headerText = StringUtility.GetLocalizedString("errorHeader"),

			bodyText = StringUtility.GetLocalizedString("notEnoughMedals"),
			callback = null
		};

		if (GlobalAppData.instance != null)
		{
			GlobalAppData.instance.ShowPopup(popupData);
		}

	}

	public void ClosePopup()
	{
		gameObject.SetActive(false);
	}

    void OnClanChanges(ClanNewsGeneralClanUpdate clanUpdate)
    {
        // Only role updates for the clan on screen, while this popup is open, trigger a refresh,
        // so the edit button follows privilege changes. The refresh goes through the two-argument
        // overload, which leaves the join button hidden.
        if (clanUpdate is ClanNewsRoleUpdated && gameObject.activeSelf && ClanData.Current != null && data != null && data.clanID == ClanData.Current.clanID)
        {
            Initialise(ClanData.Current, editClanCallback);

            Debug.Log("[SSLog] ClanRole Updated");
        }

    }
}
