/*
 * Shows the profile of the local player or of another player. It fills in name, ID, medals, arena,
 * campaign progress, current hand, clan details and achievement stats, and shows kick, promote and
 * demote buttons according to the viewer's clan privileges. Initialise is the single entry point,
 * and it is called again after every successful promotion, demotion or leader switch so the labels
 * and buttons match the updated rank. Achievement stats load asynchronously: they are blanked
 * first and filled once the backend callback returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Warzone.Helper;

public class PlayerProfilePopup : MonoBehaviour 
{
	[SerializeField]
	private Text playerNameTF;
	[SerializeField]
	private Text playerIDTF;
	[SerializeField]
	private Text clanNameTF;
	[SerializeField]
	private Text clanRankTF;
	[SerializeField]
	private Text medalsAmountTF;
	[SerializeField]
	private Text arenaTF;
	[SerializeField]
	private Image clanEmblemHolder;

	[SerializeField]
	private Text[] statsTF;

	[SerializeField]
	private Text campaignTF;
	[SerializeField]
	private Text campaignProgressTF;

	[SerializeField]
	private Button kickBtn;
	[SerializeField]
	private Button promoteBtn;
	[SerializeField]
	private Button demoteBtn;

	[SerializeField]
	private CardInfoPopupHandler cardInfoDisplay;
	[SerializeField]
	private HandDisplayHandler handDisplay;

	private ProfileData profile;
	private bool bIsLocalPlayer;
	private ClanInfo currentClanInfo;

	/// <summary>
	/// The popup activates itself here, so callers only need to pass data. The clickedFromClan flag
	/// is not read anywhere in this method.
	/// </summary>
	public void Initialise(ProfileData data, ClanInfo clanInfo, bool clickedFromClan, bool bIsLocalPlayer = true)
	{
		gameObject.SetActive(true);

		profile = data;
		currentClanInfo = clanInfo;
		this.bIsLocalPlayer = bIsLocalPlayer;

		// The player ID comes from PlayerPrefs only for the local player. It is hidden when empty
		// and always hidden for other players.
		if(bIsLocalPlayer)
		{
			string playerID = PlayerPrefs.GetString("playerID");
			if (!String.IsNullOrEmpty(playerID))
			{
        		playerIDTF.text = playerID;
			}

			playerIDTF.gameObject.SetActive(!String.IsNullOrEmpty(playerID));
		}
		else
		{
			playerIDTF.gameObject.SetActive(false);
		}
		playerNameTF.text = profile.username;

		medalsAmountTF.text =  profile.trophies.ToString();
		arenaTF.text = profile.arenaLevel.ToString();

		GetTotalCampaignProgress();

		// Assumes currentHand is a valid index into hands.
		DisplayCurrentHand(profile.hands[profile.currentHand]);
		SetupClanInfo(clanInfo);

		// Collects the tracked elements of enabled achievements in list order. This order decides
		// which stat slot each one fills.
		List<string> achievementsList = new List<string>();
		foreach(achievementData achievement in GlobalAppData.instance.achievementDataList)
		{
			if (achievement.enabled) {
				achievementsList.Add(achievement.trackedElement);
			}
		}

		InitializeAchievementsTexts();

		BackendManager.Instance.GetCollectedAchievementData(profile.userID, (avmData, collectedStages) =>
		{
            UpdateAchievementsTexts(achievementsList, avmData);
		});

		ProfileData myProfile = GlobalAppData.instance.playerProfile;

		// The kickMember privilege check gates all three actions: kick, promote and demote.
		bool canDoPrivilegedActions = HasPermission(ClanPrivilege.kickMember, clanInfo, myProfile, profile);
		bool canPromote = false;
		bool canDemote = false;

		// Demote is not offered to a plain member and promote is not offered to a leader. Every
		// other privileged case gets both buttons.
		canDemote = canDoPrivilegedActions && !(clanInfo.MemberRank == ClanRoleType.Member);
		canPromote = canDoPrivilegedActions && !(clanInfo.MemberRank == ClanRoleType.Leader);
		promoteBtn.gameObject.SetActive(canPromote);
		demoteBtn.gameObject.SetActive(canDemote);

		kickBtn.gameObject.SetActive(canDoPrivilegedActions);
	}

	private void InitializeAchievementsTexts()
	{
		for(int i = 0; i < statsTF.Length; i++)
		{
			statsTF[i].text = string.Empty;
		}
	}

	private void UpdateAchievementsTexts(List<string> achievementsList, Dictionary<string, object> avmData)
	{
		if(AchievementDataCollectorHandler.Instance != null)
		{
			for(int i = 0; i < statsTF.Length; i++)
			{
				// Slot i shows achievement i + 1, so the first enabled achievement is never
				// displayed. For example, with four tracked elements and three slots, the slots
				// show elements 1 to 3. With only three elements, slot 2 keeps its blank text.
				if(achievementsList.Count > i + 1)
				{
					string achievementSlug = achievementsList[i + 1];
					string score = "-";
					if(avmData != null)
					{
						// A missing key or a null value shows as "-".
						score = (avmData.GetValueOrNull(achievementSlug) ?? "-").ToString();
					}
					
					statsTF[i].text = StringUtility.GetLocalizedString("data_" + achievementSlug) + ": " + score;
				}
			}
		}
	}

	/// <summary>
	/// Ranks compare numerically, and a lower value means a higher rank, since a promotion
	/// decrements MemberRank. Both players must share a non-null clan ID, clan data must be loaded,
	/// the viewer must hold the privilege, the target must be someone else, and the target must
	/// rank strictly below the viewer.
	/// </summary>
	private bool HasPermission(ClanPrivilege privilege, ClanInfo cInfo, ProfileData myProfile, ProfileData playerProfile)
	{
		if(playerProfile.clanID == null || playerProfile.clanID != myProfile.clanID)
		{
			return false;
		}

		if(ClanData.Current == null)
		{
			return false;
		}

		//Check if i have this privilege as a clan member
		if(!ClanData.Current.DoIHavePrivilege(privilege))
		{
			return false;
		}

		//Must not itself
		if(myProfile.userID == playerProfile.userID)
		{
			return false;
		}

		//Other must have lower rank than me
		if(ClanData.Current.GetClanRole(playerProfile.userID) <= ClanData.Current.GetClanRole(myProfile.userID))
		{
			return false;
		}

		//Player must not of my rank or higher
		if (cInfo.MemberRank <= ClanData.Current.GetClanRole(myProfile.userID))
		{
			return false;
		}

		return true;
	}

	private void GetTotalCampaignProgress()
	{
		List<missionData> campaignMissions = new List<missionData>();

		for(int c = 0; c < GlobalAppData.instance.globalVariableDictionary.campaignCount(); c++) 
		{
			// The loop runs with s = 0 and s = 1, so each campaign is requested twice with those
			// second arguments.
			for(int n=1, s = 0; s <= n; s++)
			{
				GlobalAppData.instance.RequestCampaignMission(c,s).ForEach(currentMission =>
				{
					campaignMissions.Add(currentMission);
				});
			}
		}

		// Each mission is worth three points, and progress sums the stored per-mission values. For
		// example, 10 missions give a total of 30, and stats of 3 and 2 on two of them display "5
		// / 30". Missions with no stats entry add nothing.
		int total = campaignMissions.Count * 3;
		int progress = 0;

		if(profile.campaignMissionStats != null)
		{
			foreach (missionData mission in campaignMissions)
			{
				if(profile.campaignMissionStats.ContainsKey(mission.uniqueID))
				{
					progress += profile.campaignMissionStats[mission.uniqueID];
				}
			}
		}

		campaignTF.text = StringUtility.GetLocalizedString("profile_campaignMissions");
		campaignProgressTF.text = progress.ToString() + " / " + total.ToString();
	}

	/// <summary>
	/// Rebuilds the popup as another player's profile once clan info has been requested after a
	/// leader switch.
	/// </summary>
	private void ClanDataCallback(ClanData data)
	{
		Initialise(profile, currentClanInfo, true, false);
	}

	private void SetupClanInfo(ClanInfo info)
	{
		// A null clan info or an empty clan name both fall back to the no-clan text and the
		// default badge.
		if(info == null || String.IsNullOrEmpty(info.ClanName))
		{
			clanNameTF.text = StringUtility.GetLocalizedString("ingame_noClan");
			clanEmblemHolder.sprite = GlobalAppData.instance.GetIconAtFolder("ClanBadges", "clan_badge_00");
			clanRankTF.text = string.Empty;
		}
		else
		{
			clanNameTF.text = info.ClanName;
			clanEmblemHolder.sprite = ClanData.GetClanEmblem(info.ClanEmblemId);
			// The rank label key is the rank's numeric value appended to "memberRank", for example
			// "memberRank2".
			clanRankTF.text = StringUtility.GetLocalizedString("memberRank" + (int)info.MemberRank);
		}
	}

	private void DisplayCurrentHand(HandData hand)
	{
		if(handDisplay != null)
		{
			if (bIsLocalPlayer)
			{
				handDisplay.Initialise(hand,null,OpenUnitInfo,OpenUnitInfo,OpenUnitInfo);
			}
			else
			{
				handDisplay.InitialiseForOtherPlayer (profile, null,OpenUnitInfo,OpenUnitInfo,OpenUnitInfo);
			}
		}
	}

	private void OpenUnitInfo(unitData unit, int index) {
		// Cards the player does not own show at level 1 with skin index 0.
		if (profile.cardCollection.ContainsKey(unit.DefaultSkin))
			cardInfoDisplay.InitialiseForOpponent(unit, profile.cardCollection[unit.DefaultSkin].level, profile.cardCollection[unit.DefaultSkin].skinIndex);
		else
			cardInfoDisplay.InitialiseForOpponent(unit, 1, 0);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void OnKickButton()
	{
		BackendManager.Instance.KickClanMember(profile.userID, (bool success) =>
		{
			UIManager.instance.ReinitialiseScreen((int)ScreenType.ClanScreen);
		});
	}

	public void OnDemoteButton()
	{
		Promote(profile.userID, false);
	}

	public void OnPromoteButton()
	{
		// Promoting a co-leader means handing over leadership, so it goes through a confirmation
		// popup instead of promoting directly.
		if(currentClanInfo.MemberRank == ClanRoleType.Coleader)
		{
			SwitchLeader();
		}
		else
		{
			Promote(profile.userID, true);
		}
	}

	private void Promote(string userID, bool isPromoting)
	{
		// The userID parameter is not used; the request always targets the displayed profile.
		BackendManager.Instance.PromoteClanMember(profile.userID, isPromoting, errorCode =>
		{
			if(errorCode == BackendErrorCode.S_OK)
			{
				if(isPromoting)
				{
					// A lower rank value is a higher rank, so a promotion decrements and a
					// demotion increments. The change is only made locally after the backend
					// reports S_OK.
					currentClanInfo.MemberRank--;
				}
				else
				{
					currentClanInfo.MemberRank++;
				}

				// Re-runs Initialise so that the rank text and the promote and demote buttons
				// reflect the new rank.
				Initialise(profile, currentClanInfo, true, false);
			}
		});
	}

	public void SwitchLeader()
	{
		PopupData popupMsg = new PopupData();
		popupMsg.bCancel = true;
		popupMsg.headerText = StringUtility.GetLocalizedString("areYouSure");
		popupMsg.bodyText = StringUtility.GetLocalizedString("switchLeader");
		popupMsg.callback = new Action<bool>(switchLeaderConfirmationCallback);
		if(GlobalAppData.instance != null)
		{
			GlobalAppData.instance.ShowPopup(popupMsg);
		}
	}
	
	/// <summary>
	/// Nothing happens on cancel. On confirm, the promotion request is sent, the owner ID is set
	/// locally right away, and the player's clan info is requested. Each callback re-initialises
	/// the popup.
	/// </summary>
	private void switchLeaderConfirmationCallback(bool bConfirm)
	{
		if(bConfirm)
		{
			Promote(profile.userID, true);
			ClanData.Current.ownerID = profile.userID;
			GlobalAppData.instance.RequestPlayerClanInfo(ClanDataCallback);
		}
	}
}
