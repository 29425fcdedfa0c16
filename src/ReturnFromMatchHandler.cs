/*
 * Runs when the post-match scene starts and turns the finished match into stats, rewards, backend
 * updates and a menu change. Start branches on GameManager's match config: restarts reload the
 * arena and replays go straight back. PvP and campaign matches update stats, report the result and
 * then start StartCollectRewardAndGoToMenu, either directly or after the arena-up popup closes.
 * That coroutine shows lucky boxes, uploads campaign progress, shows any new commander and uploads
 * the profile before calling CleanupAndReturnToMenu. ReturnToMenu reloads the profile and picks a
 * menu from LastMatchMode, LastMatchType and LastMatchMissionId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class ReturnFromMatchHandler : MonoBehaviour
{
	[SerializeField]
	private ArenaUpPopupHandler arenaUpPopupHandler;
	[SerializeField]
	private CommanderInfoPopupHandler commanderInfoPopupHandler;
	[SerializeField]
	private GameObject campaignProgressUploadFailedPopup;
	public Camera MainCamera;

	/// <summary>
	/// Created in Start before any reward coroutine runs; Co_GetRewardAndShowBox uses it to turn
	/// reward ids into box contents.
	/// </summary>
	private SinglePlayerMissionReward RewardGetter;
	/// <summary>
	/// Campaign score for the mission before this match; Co_GetRewardAndShowBox grants rewards only
	/// for scores above it.
	/// </summary>
	private int PreviousBattlePoints;
	/// <summary>
	/// Captured first in Start, so ReturnToMenu can still pick the campaign menu on paths that
	/// return early.
	/// </summary>
	private MatchMode LastMatchMode;
	/// <summary>
	/// This field and LastMatchType are set only when the final profile upload succeeds; on other
	/// paths ReturnToMenu sees whatever values they already hold.
	/// </summary>
	private string LastMatchMissionId;
	private MatchType LastMatchType;

	/// <summary>
	/// Kept as a field so TryAgainPressed can resend the upload with the same callback, which sets
	/// the flag the waiting coroutine checks.
	/// </summary>
	private Action UpdateCampaignProgessSuccess;

	#region DEBUG
	/// <summary>
	/// True when the profile's campaign stats contain the mission id from TutorialCompleteMission;
	/// false when there are no stats.
	/// </summary>
	private bool DEBUG_TutorialFinished {
		get
		{
			string tutorialId = GlobalAppData.instance.globalVariableDictionary.TutorialCompleteMission();
			var campaignMissionStats = GlobalAppData.instance.playerProfile.campaignMissionStats;
			return campaignMissionStats != null ? campaignMissionStats.ContainsKey(tutorialId) : false;
		}
	}
	#endregion // DEBUG

	public void Start()
	{
		LastMatchMode = GameManager.Instance.CurrentMatchConfig.MatchMode;
		// A restart skips all stats, rewards and menus. The flag is cleared first, so the reloaded
		// match's next return is processed normally.
		if(GameManager.Instance.Restart)
		{
			GameManager.Instance.Restart = false;
			GameManager.Instance.PlayerInMatchCount = 0;
			GameManager.Instance.LoadArena(true);
			return;
		}
		if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay)
		{
			CleanupAndReturnToMenu();
			return;
		}

		if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.PvP)
		{
			if(PlayerDataCollectorHandler.Instance)
			{
				PlayerDataCollectorHandler.Instance.IncrementValueOfEntry("numMultiplayerMatchesPlayed");
			}

			// Challenge matches and friendly battles count as played but never touch the win
			// streak or win count.
			var didMultiplayerMatch = !GameManager.Instance.CurrentMatchConfig.IsChallengeMatch && !GameManager.Instance.CurrentMatchConfig.IsFriendlyBattle;
			if(didMultiplayerMatch)
			{
				if(GameManager.Instance.LastMatchResult.PlayerWon)
				{
					if(AchievementDataCollectorHandler.Instance != null && PlayerDataCollectorHandler.Instance != null)
					{
						// A win extends the streak by one, e.g. 4 before the match gives 5; the
						// achievement keeps the highest value seen.
						var currentWinStreak = GameManager.Instance.CurrentMatchConfig.PlayerWinStreakBeforeMatch + 1;                                    

						PlayerDataCollectorHandler.Instance.SetValueForElement("numCurrentMatchesWonInStreak", currentWinStreak);
						AchievementDataCollectorHandler.Instance.SetToHighestValue("MatchesWonInStreak", currentWinStreak);
					}

					if(PlayerDataCollectorHandler.Instance)
					{
						PlayerDataCollectorHandler.Instance.IncrementValueOfEntry("numMultiplayerMatchesWon");
					}
				}
				else if(GameManager.Instance.LastMatchResult.Result == MatchResultType.Draw)
				{
					// A draw keeps the streak at its pre-match value; a loss leaves the stat
					// untouched here.
					var currentWinStreak = GameManager.Instance.CurrentMatchConfig.PlayerWinStreakBeforeMatch;
					// Like the win branch, this checks that
					// PlayerDataCollectorHandler.Instance exists.
					if(PlayerDataCollectorHandler.Instance)
					{
						PlayerDataCollectorHandler.Instance.SetValueForElement("numCurrentMatchesWonInStreak", currentWinStreak);
					}
				}
			}
		}
		else if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Campaign)
		{
			if(PlayerDataCollectorHandler.Instance)
			{
				PlayerDataCollectorHandler.Instance.IncrementValueOfEntry("numSinglePlayerMatchesPlayed");
			}

			// Any positive battle point count, e.g. 1, counts as a completed mission.
			var didWinAnyNumberOfCampaignPoints = GameManager.Instance.LastMatchResult.LocalPlayerBattlePoints > 0;
			if(didWinAnyNumberOfCampaignPoints)
			{
				if(PlayerDataCollectorHandler.Instance)
				{
					PlayerDataCollectorHandler.Instance.IncrementValueOfEntry("numSinglePlayerMissionsCompleted");
				}
			}
		}

		RewardGetter = new SinglePlayerMissionReward();

		//SendMatchResultToBackend
		GameManager.Instance.HandleReturnedFromMatch();

		if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.PvP)
		{
			// Friendly battles also reach SaveReplay before they return below.
			if(MatchSessionRecorder.Instance != null)
			{
				SaveReplay();
			}

			if(GameManager.Instance.CurrentMatchConfig.IsFriendlyBattle)
			{
				CleanupAndReturnToMenu();
				return;
			}

			// When the popup opens, ArenaPopupCallback starts the coroutine instead, so it is not
			// started here as well.
			if(!showArenaPopupIfNecessary())
			{
				StartCoroutine(StartCollectRewardAndGoToMenu());
			}
		}
		else if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Campaign)
		{
			StartCoroutine(StartCollectRewardAndGoToMenu());
		}
	}

	private IEnumerator StartCollectRewardAndGoToMenu()
	{
		// PvP gets the multiplayer box; in campaign mode only a win grants per-score rewards.
		if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.PvP)
		{
			yield return Co_CollectBoxForPlayer();
		}
		// reward player for winning any one single player mission part.
		else if(GameManager.Instance.LastMatchResult.PlayerWon)
		{
			int oldPoints = GlobalAppData.instance.GetCurrentCampaignProgress(GameManager.Instance.CurrentMatchConfig.MissionId);
			// Stored before the progress upload further down, so the reward range covers only
			// newly reached scores.
			PreviousBattlePoints = oldPoints;
			yield return Co_GetRewardAndShowBox(GameManager.Instance.LastMatchResult.LocalPlayerBattlePoints);
		}

		if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Campaign)
		{
			if(GameManager.Instance.LastMatchResult.PlayerWon)
			{
				string missionId = GameManager.Instance.CurrentMatchConfig.MissionId;
				int points = GameManager.Instance.LastMatchResult.LocalPlayerBattlePoints;

				bool campaignProgessUpdated = false;
				// The flag is set only on success. On failure, UpdateCampaignProgressFailed shows
				// the popup and this wait continues until a retry succeeds.
				UpdateCampaignProgessSuccess = () =>
				{
					campaignProgessUpdated = true;
				};
				StartCoroutine(GlobalAppData.instance.UpdatePlayerCampaignProgress(missionId,
																					points,
																					UpdateCampaignProgessSuccess,
																					UpdateCampaignProgressFailed));

				yield return new WaitUntil(() =>
				{
					return campaignProgessUpdated == true;
				});

				bool showNewCommanderPopupFinished = false;
				// The commander id is cleared both locally and on the backend before the popup
				// opens, so the popup appears once.
				if(GlobalAppData.instance.playerProfile.NewCommanderId != null
					&& GlobalAppData.instance.playerProfile.NewCommanderId != string.Empty)
				{
					var newCommanderId = GlobalAppData.instance.playerProfile.NewCommanderId;
					GlobalAppData.instance.playerProfile.NewCommanderId = string.Empty;
					BackendManager.Instance.SetPlayerProfileValue("NewCommanderId", string.Empty);
					CommanderData commanderData = GlobalAppData.instance.commanderDataDictionary[newCommanderId];
					commanderInfoPopupHandler.Initialise(commanderData, (string ignoredCommanderId) =>
					{
						showNewCommanderPopupFinished = true;
					}, true);
					commanderInfoPopupHandler.gameObject.SetActive(true);
				}
				else
				{
					showNewCommanderPopupFinished = true;
				}

				yield return new WaitUntil(() =>
				{
					return showNewCommanderPopupFinished == true;
				});
			}
		}

		// Runs for both PvP and campaign. The menu change happens only after a successful upload;
		// a failure just logs and stays in this scene.
		BackendManager.Instance.UpdateUserData(
			GlobalAppData.instance.playerProfile,
			(bool success) =>
			{
				if(success)
				{
					var matchConfig = GameManager.Instance.CurrentMatchConfig;
					LastMatchMissionId = matchConfig.MissionId;
					LastMatchType = matchConfig.MatchType;

					CleanupAndReturnToMenu();
				}
				else
				{
					Debug.LogError("ReturnFromMatchHandler: Error while uploading new user data.");
				}
			});
	}

	private void CleanupAndReturnToMenu()
	{
		GameManager.Instance.AfterMatchCleanup();
		ReturnToMenu();
	}

	private void UpdateCampaignProgressFailed()
	{
		campaignProgressUploadFailedPopup.SetActive(true);
		Debug.LogError("UpdateCampaignProgressFailed");
	}

	/// <summary>
	/// Resends the same mission and points with the stored success callback, so a success releases
	/// the coroutine's wait.
	/// </summary>
	public void TryAgainPressed()
	{
		campaignProgressUploadFailedPopup.SetActive(false);

		string missionId = GameManager.Instance.CurrentMatchConfig.MissionId;
		int points = GameManager.Instance.LastMatchResult.LocalPlayerBattlePoints;
		StartCoroutine(GlobalAppData.instance.UpdatePlayerCampaignProgress(missionId,
																			points,
																			UpdateCampaignProgessSuccess,
																			UpdateCampaignProgressFailed));
	}

	/// <summary>
	/// Goes straight to ReturnToMenu, without the AfterMatchCleanup call that
	/// CleanupAndReturnToMenu makes.
	/// </summary>
	public void CancelPressed()
	{
		campaignProgressUploadFailedPopup.SetActive(false);
		ReturnToMenu();
	}

	private IEnumerator Co_GetRewardAndShowBox(int missionNewPoints)
	{
		luckyBoxInfo boxInfo = LuckyBoxProvider.GetEmptyBoxInfo();
		string missionId = GameManager.Instance.CurrentMatchConfig.MissionId;
		missionData missionData = GlobalAppData.instance.missionDataDictionary[missionId];
		int missionOldPoints = PreviousBattlePoints;

		// Starts true so that the final wait passes at once when there is nothing new to grant.
		bool done = true;
		Dictionary<string, int> rewards = new Dictionary<string, int>();
		// Walks down from the new score to just above the old one: new 3 and old 1 give reward3
		// for 3 and reward2 for 2. A new score not above the old one gives no rewards.
		// Dictionary.Add throws if two scores share a reward id.
		for(int i = missionNewPoints; i > missionOldPoints; i--)
		{
			string rewardId = GetRewardIdForScoreForMission(i, missionData);
			rewards.Add(rewardId, i);
		}

		if(rewards.Count > 0)
		{
			done = false;
			// Local currency becomes the pre-box amount plus the box's sc and hc, while the
			// backend is sent the extra amounts passed to the callback.
			int scTemp = (int)GlobalAppData.instance.playerProfile.softCurrency;
			int hcTemp = (int)GlobalAppData.instance.playerProfile.hardCurrency;

			int extraSC = 0;
			int extraHC = 0;
			yield return RewardGetter.GetBoxContentForRewards(rewards, missionId, (luckyBoxInfo resultBoxInfo, int sc, int hc) =>
			{
				boxInfo = resultBoxInfo;
				extraSC = sc;
				extraHC = hc;
			});

			int newSC = scTemp + boxInfo.sc;
			int newHC = hcTemp + boxInfo.hc;

			GlobalAppData.instance.playerProfile.softCurrency = newSC;
			GlobalAppData.instance.playerProfile.hardCurrency = newHC;

			BackendManager.Instance.AddCurrency(CurrencyType.SoftCurrency, extraSC, (bool result, CurrencyType type, int amount) =>
			{
				if(result)
				{
					Debug.Log("Updated Player-SC");
				}
				else
				{
					Debug.Log("Error while updating Player-SC");
				}
			});

			BackendManager.Instance.AddCurrency(CurrencyType.HardCurrency, extraHC, (bool result, CurrencyType type, int amount) =>
			{
				if(result)
				{
					Debug.Log("Updated Player-HC");
				}
				else
				{
					Debug.Log("Error while updating Player-HC");
				}
			});

			// The main camera is turned off while the box UI shows and back on afterwards; both
			// delegates are cleared once the wait ends.
			LuckyBoxProvider.Instance.HideUIDelegate = () =>
			{
				MainCamera.gameObject.SetActive(false);
			};
			LuckyBoxProvider.Instance.ShowUIDelegate = () =>
			{
				MainCamera.gameObject.SetActive(true);
			};

			yield return LuckyBoxProvider.Instance.ShowLuckyBox(boxInfo, () =>
			{
				done = true;
			});
		}

		yield return new WaitUntil(() =>
		{
			return done == true;
		});

		LuckyBoxProvider.Instance.HideUIDelegate = null;
		LuckyBoxProvider.Instance.ShowUIDelegate = null;
	}

	public IEnumerator Co_CollectBoxForPlayer()
	{
		// The hide callback marks the box as showing and the show callback marks it done; if
		// neither fires, the wait passes immediately.
		bool done = true;
		yield return LuckyBoxProvider.Instance.StartMultiplayerLuckyBoxCheck(GameManager.Instance.CurrentMatchConfig.EnemyInfo.WinStreakLength,
																				() =>
																				{
																					MainCamera.gameObject.SetActive(false);
																					done = false;
																				}, () =>
																				{
																					MainCamera.gameObject.SetActive(true);
																					done = true;
																				});

		yield return new WaitUntil(() =>
		{
			return done == true;
		});

		LuckyBoxProvider.Instance.HideUIDelegate = null;
		LuckyBoxProvider.Instance.ShowUIDelegate = null;
	}

	public void ReturnToMenu()
	{
		// Players who have not completed the tutorial mission always go to the tutorial menu.
		if(DEBUG_TutorialFinished == false)
		{
			GameManager.Instance.GoToTutorialMenu();
			return;
		}

		// Defaults to the main menu. Challenge matches go to the challenge menu, and campaign
		// matches other than the tutorial mission go to the campaign menu.
		Action	goToNextMenu = GameManager.Instance.GoToMainMenu;
		if(LastMatchType == MatchType.Challenge)
		{
			goToNextMenu = GameManager.Instance.GoToChallengeMenu;
		}
		else if(LastMatchMode == MatchMode.Campaign)
		{
			var tutorialMissionId = GlobalAppData.instance.globalVariableDictionary.TutorialCompleteMission();
			if(LastMatchMissionId != tutorialMissionId)
			{
				goToNextMenu = GameManager.Instance.GoToCampaignMenu;
			}
		}

		// The profile is fetched again before switching menus; on failure only a warning is logged
		// and no menu opens.
		GlobalAppData.instance.GetBackendManager().GetUserData((bSuccess, profile) =>
		{
			if(bSuccess)
			{
				GlobalAppData.instance.playerProfile = profile;

				goToNextMenu();
			}
			else
				Debug.LogWarning("Error updating profile");
		});
	}

	private bool showArenaPopupIfNecessary()
	{
		// The ranked-up flag is read after updateArenaLevel and reset once the popup opens, so the
		// popup shows once.
		GlobalAppData.instance.updateArenaLevel();

		if(GlobalAppData.instance.arenaRankedUp)
		{
			openArenaUpPopup();
			GlobalAppData.instance.arenaRankedUp = false;
			return true;
		}
		else
		{
			return false;
		}
	}

	private void openArenaUpPopup()
	{
		arenaUpPopupHandler.gameObject.SetActive(true);
		// Arena levels are 1-based here: level 2 shows arenaDataList[1].
		arenaUpPopupHandler.Initialise(GlobalAppData.instance.arenaDataList[GlobalAppData.instance.getArenaLevel() - 1], ArenaPopupCallback);
	}

	private void ArenaPopupCallback()
	{
		StartCoroutine(StartCollectRewardAndGoToMenu());
	}

	private static void SaveReplay()
	{
		var enemyName = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name;
		var enemyTrophies = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Trophies;
		var enemyLevel = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Level;
		var enemySpecialUnit = GameManager.Instance.CurrentMatchConfig.EnemyInfo.SpecialUnitId;

		List<string> enemyDeck = new List<string>();
		var enemySkins = GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardSkins;
		var enemyCardCollection = new Dictionary<string, CardCollectionInfo>();
		// The replay deck leaves out the special unit, but the card collection includes every
		// card. Each card's level comes from the loop index and its skin from the first matching
		// position; Dictionary.Add throws on a repeated card id.
		ListExtensions.For(GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck,
			(playerDeck, index) =>
			{
				if(playerDeck != GameManager.Instance.CurrentMatchConfig.EnemyInfo.SpecialUnitId)
				{
					enemyDeck.Add(playerDeck);
				}
				int indexOfCardInDeck = GameManager.Instance.CurrentMatchConfig.EnemyInfo.PlayerDeck.IndexOf(playerDeck);
				CardCollectionInfo info = new CardCollectionInfo()
				{
					uniqueID = playerDeck,
					level = GameManager.Instance.CurrentMatchConfig.EnemyInfo.CardLevels[index],
					owned = 1,
					skinIndex = enemySkins[indexOfCardInDeck]
				};
				enemyCardCollection.Add(playerDeck, info);
			});

		HandData enemyHand = new HandData()
		{
			generalID = GameManager.Instance.CurrentMatchConfig.EnemyInfo.CommanderId,
			specialUnitID = enemySpecialUnit,
			unitIDs = enemyDeck
		};

		var mode = GameManager.Instance.CurrentMatchConfig.GameMode;
		// Decided by battle points: 2 to 1 is a local victory, and 1 to 1 stays a draw.
		var matchResult = ReplayInfo.ReplayMatchResult.Draw;
		if(GameManager.Instance.LastMatchResult.LocalPlayerBattlePoints > GameManager.Instance.LastMatchResult.OtherPlayerBattlePoints)
		{
			matchResult = ReplayInfo.ReplayMatchResult.VictoryLocalPlayer;
		}
		else if(GameManager.Instance.LastMatchResult.LocalPlayerBattlePoints < GameManager.Instance.LastMatchResult.OtherPlayerBattlePoints)
		{
			matchResult = ReplayInfo.ReplayMatchResult.VictoryEnemyPlayer;
		}
		var playerTrophies = GameManager.Instance.CurrentMatchConfig.PlayerTrophiesBeforeMatch;

		var matchConfig = new SaveReplayConfig()
		{
			RecordedActions = MatchSessionRecorder.Instance.RecordedActions,
			Mode = mode,
			MatchResult = matchResult,
			EnemyName = enemyName,
			EnemyTrophies = enemyTrophies,
			EnemyLevel = enemyLevel,
			EnemyHand = enemyHand,
			EnemyCardCollection = enemyCardCollection,
			LocalPlayerSlot = GameManager.Instance.LocalPlayerFaction,
			PlayerTrophies = playerTrophies,
			OverrideReplayId = string.Empty
		};

		if(GameManager.Instance.CurrentMatchConfig.IsFriendlyBattle)
		{
			matchConfig.OverrideReplayId = GameManager.Instance.CurrentFriendlyBattleConfig.BattleId;
		}

		BackendManager.Instance.SaveReplay(matchConfig);
	}



	private string GetRewardIdForScoreForMission(int index, missionData data)
	{
		// Scores 1 to 3 map to reward1 through reward3; any other score logs an error and returns
		// a placeholder id.
		switch(index)
		{
			case 3:
				return data.reward3;
			case 2:
				return data.reward2;
			case 1:
				return data.reward1;
			default:
				Debug.LogError("Unhandled score amount: " + index);
				return "missing reward for index " + index;
		}
	}
}
