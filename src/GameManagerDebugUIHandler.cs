/*
 * Backs a debug panel with button handlers that load scenes and edit the player's currencies and
 * progress. Other handlers exercise backend calls for lucky boxes, tutorials, replays, offers and
 * cloud code. Most handlers read the serialized input fields, call BackendManager or GlobalAppData
 * directly, and only log the asynchronous result. Match scenes get a MatchConfig built from
 * GetGameModeForSceneName before loading. The object deactivates itself in Start.
 */
using Boomlagoon.JSON;
using Stratosphere;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class GameManagerDebugUIHandler : MonoBehaviour
{
  public GameObject UIRoot;
	public Dropdown SceneNamesDropDown;
	public Text gameVersionTF;

  [SerializeField]
  private InputField inputXP;

  [SerializeField]
  private InputField inputMedals;
	
	[SerializeField]
	private InputField inputCurrency;
	
	[SerializeField]
	private InputField inputClanXP;

	[SerializeField]
	private InputField inputShadowNear;

	[SerializeField]
	private InputField inputShadowFar;

  [SerializeField]
  private Toggle campaignDifficulty;

	private bool ShowMenuOverride;

	/// <summary>
	/// Static, so other code can read the shadow distances; SetShadowNear and SetShadowFar
	/// overwrite them from the input fields.
	/// </summary>
	public static float shadowNear = 0.3f;
	public static float shadowFar = 500f;

	public List<string> SceneNames
	{
		get
		{
			// The getter builds and returns a new empty list on every call.
			var scenes = new List<string>();

			return scenes;
		}
	}

  void Start()
  {
    // The GameObject switches itself off at start and stays off until something activates it.
    gameObject.SetActive(false);
  }

  public void Update()
  {
  }

  public void SetShowStatus(bool newStatus)
  {
    UIRoot.SetActive(newStatus);
  }
	
	public void ToggleShowMenu()
	{
	}

  public void HandleStartSpecificSinglePlayerMatch(string sceneName)
  {
    // The config is built with MatchType.MultiPlayer before MatchWithNPC starts the match.
    GameManager.Instance.CurrentMatchConfig = MatchConfig.GetMatchConfig(sceneName, GetGameModeForSceneName(sceneName), MatchType.MultiPlayer);
    GameManager.Instance.MatchWithNPC();
  }
	
	public void TestMaintenance()
	{
		AlmeliaUtility.OpenMaintenancePopup();
	}
	
	private GameMode GetGameModeForSceneName(string sceneName)
	{
		// Checks run in order, so a name containing both Domination and Siege maps to Domination,
		// and a name matching none, such as unitVideo, falls back to Siege.
		if (sceneName.Contains("Domination"))
		{
			return GameMode.Domination;
		}
		if (sceneName.Contains("Conquest"))
		{
			return GameMode.Conquest;
		}
		if (sceneName.Contains("Siege"))
		{
			return GameMode.Siege;
		}

		// Equals default
		return GameMode.Siege;
	}
	
	public void GotoCampaignScene()
	{
    SceneManager.LoadScene("MissionMapScene");
	}
	
	public void OnLoadSelectedScene()
	{
		// The dropdown's caption text, which is the currently shown option, is used as the scene
		// name.
		var sceneName = SceneNamesDropDown.captionText.text;
		GameManager.Instance.CurrentMatchConfig = MatchConfig.GetMatchConfig(sceneName, GetGameModeForSceneName(sceneName), MatchType.MultiPlayer);
		SceneManager.LoadScene(sceneName);
	}

	public void OnLoadSelectedSceneWithDefaultMatchConfig()
	{
		var sceneName = SceneNamesDropDown.captionText.text;
		GameManager.Instance.CurrentMatchConfig = MatchConfig.GetMatchConfig(sceneName, GetGameModeForSceneName(sceneName), MatchType.MultiPlayer);
		SceneManager.LoadScene(sceneName);
	}
	
	public void OpenPredefinedBox(string id)
	{
		var slotType = LuckyBox.SlotType.Predefined;

		var backendManager = GlobalAppData.instance.GetBackendManager();
		// The box is shown only when the backend returned box data; a null result does nothing.
		LuckyBoxProvider.Instance.OpenLuckyBox(backendManager, slotType, id, 0, 0, delegate(luckyBoxInfo boxData) {
			if(boxData != null)
			{
				LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxData, delegate() {
				});
			}
		});
	}
	
	private void OnAddCurrency(bool success, CurrencyType eType, int credit)
	{
		// Medals get no header refresh here.
		if (eType != CurrencyType.Medals)
		{
		// The profile is reloaded first, and the header field for the type is updated inside that
		// callback with the credit value the backend passed back.
		AlmeliaUtility.ReloadProfile(delegate
		{
			switch (eType)
			{
			case CurrencyType.SoftCurrency:
				UIManager.instance.UpdateHeaderSC(credit);
				break;
			case CurrencyType.HardCurrency:
				UIManager.instance.UpdateHeaderHC(credit);
				break;
			case CurrencyType.XP:
				UIManager.instance.UpdateHeaderXP(credit);
				break;
			}
		});
	}
}
	
	public void AddCurrency(int currencyType)
	{
		var backendManager = GlobalAppData.instance.GetBackendManager();
		int currencyToAdd = 0;

		// Parsing inputCurrency gates every case, including XP and Medals, which read their own
		// fields; a non-numeric currency field makes the whole call do nothing.
		if (!int.TryParse(this.inputCurrency.text, out currencyToAdd))
		{
			return;
		}
		
		var debugValue = System.Convert.ToInt32(this.inputCurrency.text);

		switch(currencyType)
		{
		// Soft Currency
		case (0):
			backendManager.AddCurrency(CurrencyType.SoftCurrency, currencyToAdd, OnAddCurrency);
			break;
		// Hard Currency
		case (1):
      backendManager.AddCurrency(CurrencyType.HardCurrency, currencyToAdd, OnAddCurrency);
			break;
		//XP
      case (2):
        // XP and Medals take a target total and send the difference: typing 1500 with 1200 XP in
        // the profile adds 300, and a lower target sends a negative amount. Convert.ToInt32 throws
        // FormatException on non-numeric text.
        int valueAfter = System.Convert.ToInt32(inputXP.text);
        int valueBefore = GlobalAppData.instance.playerProfile.xp;

        int xpToAdd = valueAfter - valueBefore;
        backendManager.AddCurrency(CurrencyType.XP, xpToAdd, OnAddCurrency);
			break;
		//Medals
      case (3):
        int valueAfterMedals = System.Convert.ToInt32(inputMedals.text);
        int valueBeforeMedals = GlobalAppData.instance.playerProfile.trophies;

        int trophiesToAdd = valueAfterMedals - valueBeforeMedals;
        backendManager.AddCurrency(CurrencyType.Medals, trophiesToAdd, OnAddCurrency);
				// The restart is requested right after the add call, without waiting for its
				// callback.
				AlmeliaUtility.RestartApp();
			break;
		}
	}
	
	public void OnRestartApp()
	{
		AlmeliaUtility.RestartApp();
	}
	
	public void OnCinematicScene()
	{
    string sceneName = "unitVideo";
		GameManager.Instance.CurrentMatchConfig = MatchConfig.GetMatchConfig(sceneName, GetGameModeForSceneName(sceneName), MatchType.MultiPlayer);
		// This scene loads asynchronously, unlike the other scene loads here.
		SceneManager.LoadSceneAsync(sceneName);
	}
	
	public void OnGetConditionalTutorial()
	{
		if (BackendManager.Instance)
		{
			// Logs the tutorial's ID and localized string; a null result logs that no conditional
			// tutorial is pending or it was already played.
			BackendManager.Instance.GetConditionalTutorial("ct_001", null, delegate(ConditionalTutorialData data)
			                                               {
				if (data != null)
				{
					string localizeString = null;

					if (!string.IsNullOrEmpty(data.stringID))
					{
						localizeString = StringUtility.GetLocalizedString(data.stringID);
					}

					Debug.LogFormat("[SSLog] conditional tutorial id:{0}, string:{1}", data.uniqueID, localizeString);
				}
				else
				{
					Debug.LogFormat("[SSLog] no conditional tutorial or already played.");
				}
			});
		}
	}
	
	public void OnUpdateConditionalTutorial()
	{
		if (BackendManager.Instance)
		{
			BackendManager.Instance.UpdateConditionalTutorial("ct_001", true);
		}
	}
	
	public void OnSetCampaignDifficulty()
	{
	}
	
	public void OnResetConditionalTutorial()
	{
		if (BackendManager.Instance)
		{
			// Marks every known conditional tutorial as not played, with one backend call per
			// entry.
			foreach (ConditionalTutorialData tutorial in GlobalAppData.instance.conditionTutorialData)
			{
				BackendManager.Instance.UpdateConditionalTutorial(tutorial.uniqueID, false);
			}
        }
	}

  public void ResetAccount()
  {
    // delete all local data
    PlayerPrefs.DeleteAll();

    // change the devID
    string newID = System.Guid.NewGuid().ToString();
    // The new DevID is saved right after all PlayerPrefs are wiped, so it survives the restart.
    PlayerPrefs.SetString("DevID", newID);
    PlayerPrefs.Save();
    
    // Delete and create new user without setting the id
    BackendManager backendInstance = GlobalAppData.instance.GetBackendManager();

    // The cloud call asks for a new user with force set to 1.
    var arguments = new Dictionary<string, string> {{"force", "1"}};

    backendInstance.CallCloudCode("CC_CreateNewUser", arguments, delegate (CloudCodeResult result)
    {
      AlmeliaUtility.RestartApp();
    }, null);
    // Scene 0 loads immediately after the cloud call is sent; the RestartApp in its callback runs
    // only once the result arrives.
    SceneManager.LoadScene(0);

  }

  public void TestPushNotification()
  {
    BackendManager backendInstance = GlobalAppData.instance.GetBackendManager();
    var arguments = new Dictionary<string, string> {{"userId", GlobalAppData.instance.playerProfile.userID}};
    backendInstance.CallCloudCode("Test_SendPushNotification", arguments, delegate (CloudCodeResult result)
    {
      Debug.Log("[SSLog] TestPushNotification was called.");
    }, null);
  }

  public void ResetGameCenterAchievement()
  {
  }

  public void ShowSocialAchievement()
  {
    Social.ShowAchievementsUI();
  }

  public void GetSocialLeaderboard()
  {
    BackendManager.Instance.GetLeaderboard("player", true, delegate(LadderInfo ladderInfo)
    {
    });
  }
	
	public void AddClanXP()
	{
		var bbInstance = BackendManager.Instance;

    var debugArguments = new Dictionary <string, string>
    {
      { "func","AddClanXP" },
      { "xp", inputClanXP.text }
    };
		// Dev_Util receives its own arguments as a JSON string under args, so the function name
		// and the XP text are serialized first.
		string devArgJson = JsonWrapper.SerializeObject(debugArguments);
		
    var arguments = new Dictionary<string, string>{{"args", devArgJson}};

		bbInstance.CallCloudCode("Dev_Util", arguments, delegate (CloudCodeResult result)
		{
		});
	}

	public void SetShadowNear()
	{
		// float.TryParse sets the out value to 0 on failure, so invalid text sets the distance to
		// 0 instead of keeping the old value.
		float.TryParse(inputShadowNear.text, out shadowNear);
	}

	public void SetShadowFar()
	{
		float.TryParse(inputShadowFar.text, out shadowFar);
	}

  public void TestInstantFinsishUpgradeCard()
  {
    // The dictionary indexer throws KeyNotFoundException if the profile lacks this card.
    var cardInfo = GlobalAppData.instance.playerProfile.cardCollection["ud_1_03"];

    // Card level, XP and soft currency are logged here and again in the success callback, so the
    // two sets of lines show the change.
    Debug.Log(string.Format("CardCollection entry for ud_1_01 before upgrade. Level: {0}, owned: {1}.", cardInfo.level, cardInfo.owned));
    Debug.Log(string.Format("XP before upgrade: {0}.", GlobalAppData.instance.playerProfile.xp));
    Debug.Log(string.Format("SC before upgrade: {0}.", GlobalAppData.instance.playerProfile.softCurrency));

    BackendManager.Instance.UpgradeCard(cardInfo, 
      delegate (CardCollectionInfo success, int xp) 
      {
        Debug.Log(string.Format("CardCollection entry for ud_1_01 after upgrade. Level: {0}, owned: {1}.", GlobalAppData.instance.playerProfile.cardCollection["ud_1_03"].level, GlobalAppData.instance.playerProfile.cardCollection["ud_1_03"].owned));
        Debug.Log(string.Format("XP after upgrade: {0}.", GlobalAppData.instance.playerProfile.xp));
        Debug.Log(string.Format("SC after upgrade: {0}.", GlobalAppData.instance.playerProfile.softCurrency));

      }, 
      delegate (string errorMsg) { });

  }

  public void GetBoughtSpecialOffers()
  {
    BackendManager.Instance.GetAlreadyBoughtSpecialOffers(delegate ()
    {

    },
    delegate ()
    {
    });
  }

  public void BuySpecialOffer(string offerId)
  {
    BackendManager.Instance.BuySpecialOffer(offerId,
      delegate ()
      {
        Debug.Log("Did it!");
      },
      delegate ()
      {
        Debug.Log("Failed :(");
      });
  }

  public void StartUnlockingBox(int slot)
  {
    BackendManager.Instance.StartUnlockingLuckyBoxInSlot(slot,
      delegate (LuckyBoxUnlockInfo updatedBox)
      {
        Debug.Log("Did it!");
      },
      delegate (string error) {
        Debug.Log("Failed :(");
      });
  }

  public void CollectMultiplayerBox(int availableBoxes)
  { 
    BackendManager.Instance.CollectMultiplayerLuckyBox(availableBoxes, 0,
      delegate (CollectLuckyBoxResultData resultData) 
      {
        Debug.Log("Successfull");
      },
      delegate (string errorMsg) 
      {
        Debug.Log("Error");
      });
  }

  public void OpenUnlockedLB(int slot)
  {
    // An empty inventory slot gives an empty box ID, and the slot index is passed again as the
    // last argument; an index past the inventory's end throws before any call.
    var luckyBoxId = GlobalAppData.instance.playerProfile.luckyBoxInventory[slot] != null ? GlobalAppData.instance.playerProfile.luckyBoxInventory[slot].luckyBoxID : string.Empty;
    LuckyBoxProvider.Instance.OpenLuckyBox(BackendManager.Instance, LuckyBox.SlotType.Loot, luckyBoxId, 0, 0, 
      delegate (luckyBoxInfo boxInfo)
      {
        Debug.Log("Got it!");
      },
      slot);
  }

  public void CalculateRushCosts(int slot)
  {
    Debug.Log(GlobalAppData.instance.playerProfile.luckyBoxInventory[slot].GetRushCostForRemainingTime());
  }

  public void CalculateWinStreakBonus()
  {
    // The computed bonus is discarded.
    GlobalAppData.instance.playerProfile.GetWinStreakBonusForPlayer();
  }

  public void SkipTutorial()
  {
    BackendManager.Instance.SkipTutorial(HandleSkippedTutorial, delegate (string errorMsg) { });
  }

  void HandleSkippedTutorial(luckyBoxInfo tutorialBoxContent, luckyBoxInfo platoonBoxContent)
  {
    // Runs as a coroutine so the two boxes can be shown one after the other.
    StartCoroutine(Co_ShowBoxContents(tutorialBoxContent, platoonBoxContent));
  }

  IEnumerator Co_ShowBoxContents(luckyBoxInfo tutorialBoxContent, luckyBoxInfo platoonBoxContent)
  {
    bool finishedShowingTutorialBoxContent = false;
    bool finishedShowingPlatoonBoxContent = false;

    // The main UI stays hidden until both boxes are done; at the end it is re-enabled and the deck
    // screen and header are refreshed.
    UIManager.instance.HideUI(false, false);


    LuckyBoxProvider.Instance.ShowLuckyBoxAsync(tutorialBoxContent, delegate ()
    {
      finishedShowingTutorialBoxContent = true;
    });

    // Waits for the first box's completion callback and then one more second before showing the
    // second box.
    yield return new WaitWhile(() => finishedShowingTutorialBoxContent != true);
    yield return new WaitForSeconds(1.0f);

    LuckyBoxProvider.Instance.ShowLuckyBoxAsync(platoonBoxContent, delegate ()
    {
      finishedShowingPlatoonBoxContent = true;
    });

    yield return new WaitWhile(() => finishedShowingPlatoonBoxContent != true);

    UIManager.instance.EnableUI();
    UIManager.instance.ReInitialiseDeckScreen(false);
    UIManager.instance.RefreshHeader();
  }

  public void WinAllMissions()
  {
    Dictionary<string, int> missionStats = GlobalAppData.instance.playerProfile.campaignMissionStats;

    int campaignCount = GlobalAppData.instance.globalVariableDictionary.campaignCount();

    foreach (missionData mission in GlobalAppData.instance.missionData)
    {
      // Missions in arenas at or beyond the campaign count are skipped. Other missions without a
      // stats entry get 3, and existing entries keep their value.
      if (mission.arena >= campaignCount)
      {
        continue;
      }

      if (!missionStats.ContainsKey(mission.uniqueID))
      {
        missionStats.Add(mission.uniqueID, 3);
      }
    }

    // The profile's own dictionary is changed in place and then sent whole to the backend.
    BackendManager.Instance.SetPlayerProfileValue("campaignMissionStats", missionStats);
  }

  public void GetPlayerReplays()
  {
    BackendManager.Instance.GetPlayersReplays( delegate(List<ReplayInfo> replays)
    {},
    delegate(string errorMsg)
    {
    });
  }

  public void PlayLatestReplay()
  {
    BackendManager.Instance.GetPlayersReplays( delegate(List<ReplayInfo> replays)
    {
      if (replays != null && replays.Count > 0)
      {
        // Only the first replay in the returned list is played.
        GameManager.Instance.StartReplay(replays[0]);
      }
      else
      {
        Debug.LogError("Didn't receive a replay to play.");
      }
    }, 
    delegate(string errorMsg)
    { 
    });
  }

  public void TestGetAllConditionalTutorials()
  {
    BackendManager.Instance.GetAllConditionalTutorials(delegate(List<string> result)
      {
        Debug.Log("Did it");
        // ForEach throws NullReferenceException if the backend passes a null list.
        result.ForEach(delegate(string x)
          {
            Debug.Log(x);
          });
      });
  }

  public void TestCrashlytics()
  {
    StartCoroutine(Co_TestCrashlytics());
  }

  IEnumerator Co_TestCrashlytics()
  {
    List<int> testList = new List<int>();
    // Writing index 1 of an empty List throws ArgumentOutOfRangeException on the coroutine's first
    // step, so the wait below is never reached.
    testList[1] = 1;

    yield return new WaitForSeconds(1.0f);
  }

  public void TestReplayKit(int type)
  {
    // Only logs; no ReplayKit call is made.
    Debug.Log("ReplayKit is not available on this Device!");
  }

  public void TestReplayById(string replayId)
  {
    BackendManager.Instance.GetReplayWithId(replayId, delegate(ReplayInfo replayInfo)
      {
        // The fetched replay starts as soon as it arrives; failure only logs an error.
        GameManager.Instance.StartReplay(replayInfo);
      }, 
      delegate() 
      {
        Debug.LogError("There was an error!");
      });
  }

  public void TestSharingReplay(string replayId)
  {
    string shareTitle = "Geilstes replay eva!";

    BackendManager.Instance.ShareReplayWithClan(replayId, shareTitle);
  }
}
