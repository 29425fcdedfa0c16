/*
 * Runs the main fight screen. Initialise fills the profile, arena, loot box, challenge and
 * draft-mode widgets, OnScreenActivate refreshes a subset of them, and OnButtonPressed routes
 * button commands. A coroutine started in Start polls the backend inbox every ten seconds until
 * the object is destroyed and updates an unread badge. bStartingGame lets the first campaign or
 * multiplayer start through and ignores later presses. During Initialise, an active ban read from
 * the profile shows a popup whose only action quits the application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using GameSparks.Api.Messages;
using UnityEngine.UI;
using TrueSync;
using GameSparks.Api.Responses;

public class FightScreenHandler : ScreenHandlerBase {
    [SerializeField] ProfileInfoHandler profileDisplay;
    [SerializeField] Text arenaNameTF;
    [SerializeField] LadderPopupHandler ladderPopup;
    [SerializeField] NewsPopupHandler newsPopup;
    [SerializeField] AchievementPopupHandler achievementPopup;
    [SerializeField] LootCrateDisplayHandler lootCrateDisplay;
    [SerializeField] GameObject optionsPopup;
    [SerializeField] Text inboxMessageCounterTF;
    /// <summary>
    /// Set once a scene load or match start begins. Nothing here resets it, so further start
    /// presses do nothing for this instance's lifetime.
    /// </summary>
    bool bStartingGame;
    /// <summary>
    /// Handle of the inbox polling coroutine; null means no poll has been started.
    /// </summary>
    Coroutine crCheckInbox = null;
    [SerializeField] ChallengeButtonHandler challengeButton;
    [SerializeField] ChallengesPopupHandler challengesPopup;
    [SerializeField] LootboxInventoryHandler lootBoxInventory;
    [SerializeField] Text bannedMap;
    [SerializeField] GameObject draftModeField;
    public CanvasGroup CG_Multiplayer;


    private void Start()
    {
        bStartingGame = false;
        SetupForMultiplayer();

        UpdateInboxStatus();
        

        UpdateAchievementIndicator();

    }

    void OnDestroy()
    {
        // Stops the endless polling loop started by UpdateInboxStatus.
        if(crCheckInbox != null)
          StopCoroutine(crCheckInbox);
    }

    public override void Initialise()
    {

        base.Initialise();
        
        profileDisplay.Initialise();

        // Arena
        lootCrateDisplay.Initialise();
        arenaNameTF.gameObject.SetActive(true);
        arenaNameTF.text = "Arena " + GlobalAppData.instance.getArenaLevel();
        

        ConditionalTutorialInitialise();

        challengeButton.Initialise(ChallengeButtonClick);

        lootBoxInventory.Initialise();

        ProcessBan();


        // The draft-mode field is shown only from the configured minimum arena upward.
        if (GlobalAppData.instance.playerProfile.arenaLevel >= GlobalAppData.instance.globalVariableDictionary.getDraftModeMinArena())
        {
            draftModeField.SetActive(true);
            string mapName = StringUtility.GetLocalizedString("none");
            // A missing key reads as 0, which gives index -1 and keeps the "none" label. Stored
            // values 1 to 4 select the four modes below.
            int mapIndex = PlayerPrefs.GetInt("bannedMap") - 1;
            Debug.Log("bannedMapIndex: " + mapIndex);
            switch(mapIndex)
            {
                case 0: mapName = StringUtility.GetLocalizedString("conquest"); break;
                case 1: mapName = StringUtility.GetLocalizedString("domination"); break;
                case 2: mapName = StringUtility.GetLocalizedString("siege"); break;
                case 3: mapName = StringUtility.GetLocalizedString("openCombat"); break;
            }
            bannedMap.text = StringUtility.GetLocalizedString("banGameMode") + ": " + mapName;
        }
        else
        {
            draftModeField.SetActive(false);
        }

        // One-shot flag: it is cleared before opening, so the challenges popup opens only on the
        // first Initialise after the flag is set.
        if(GlobalAppData.instance.bOpenChallenges)
        {
            GlobalAppData.instance.bOpenChallenges = false;
            if(challengesPopup != null)
            {
              challengesPopup.Initialise();
            }
        }
        
    }

    /// <summary>
    /// Picks one conditional tutorial ID, and later checks override earlier ones, so the clan
    /// condition wins over the loot box ones. With no loot box entry and no clan condition, ct_001
    /// is used.
    /// </summary>
    void ConditionalTutorialInitialise()
    {
        GlobalAppData globalAppData = GlobalAppData.instance;
        string ctID = "ct_001";
        if(globalAppData.playerProfile.luckyBoxInventory != null && globalAppData.playerProfile.luckyBoxInventory.Count > 0 && globalAppData.playerProfile.luckyBoxInventory[0] != null)
        {
            // The choice depends on whether the first loot box has started unlocking.
            ctID = globalAppData.playerProfile.luckyBoxInventory[0].bUnlockStarted ? "ct_007" : "ct_002";
        }

        if(globalAppData.GetPlayerLevelInfo().playerLevel >= globalAppData.globalVariableDictionary.clanUnlockLevelRequirement() && string.IsNullOrEmpty(globalAppData.playerProfile.clanID))
        {
            ctID = "ct_005";
        }

        UIManager.instance.CheckForConditionalTutorial(ctID);
    }

    /// <summary>
    /// A lighter refresh than Initialise: the profile view reloads only when the clan-status flag
    /// is set, and the flag is then cleared.
    /// </summary>
    public override void OnScreenActivate()
    {
      if(GlobalAppData.instance.bClanStatusChanged)
      {
        profileDisplay.Initialise();
        GlobalAppData.instance.bClanStatusChanged = false;
      }
      UpdateAchievementIndicator();

      challengeButton.Initialise(ChallengeButtonClick);
      lootBoxInventory.Initialise();
      
      ConditionalTutorialInitialise();
    }


    void SetupForMultiplayer()
    {
        CG_Multiplayer.alpha = 1.0f;
        CG_Multiplayer.interactable = true;
    }


    void UpdateInboxStatus()
    {
        // This guard keeps at most one polling coroutine per instance.
        if (crCheckInbox == null)
        {
            crCheckInbox = StartCoroutine(UpdateInboxStatusCoroutine());
        }
    }

    IEnumerator UpdateInboxStatusCoroutine()
    {
        // Waits 2 seconds first, then requests the inbox status every 10 seconds indefinitely.
        // Results arrive through InboxCallback.
        yield return new WaitForSeconds(2.0f);
        for (; ; )
        {
            BackendManager.Instance.GetInboxStatus(InboxCallback);

            yield return new WaitForSeconds(10.0f);
        }
    }

    void UpdateAchievementIndicator()
    {
        achievementPopup.ShowAchievementIndicator();
    }

    private void InboxCallback(InboxStatus inbox)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // reply arriving after destruction is dropped.
        if (this == null)
        {
            return;
        }
        if (inboxMessageCounterTF == null || inbox == null)
        {
            return;
        }

        // The counter's parent object acts as the badge and is shown only for a positive unread
        // count.
        if (inbox.unreadCount > 0)
        {
            inboxMessageCounterTF.text = inbox.unreadCount.ToString();
            inboxMessageCounterTF.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            inboxMessageCounterTF.transform.parent.gameObject.SetActive(false);
        }
    }


    public void OnStartSinglePlayer()
    {
        if (!bStartingGame)
        {
            UIManager.instance.ScreenClickedAnalytics("Map");
            bStartingGame = true;
            SceneManager.LoadScene("MissionMapScene");
        }
    }


    private static Dictionary<string, int> mapNameLookup = new Dictionary<string, int>
    {
      {"PVP_Room_Tabletop",0},
      {"PVP_Room_Base", 1},
      {"PVP_Room_Super", 4},
      {"PVP_Antartica",9},
      {"PVP_Room_SpaceStation",6},
      {"PVP_Room_Bridge",5},
      {"PVP_Room_Dojo",7},
      {"PVP_Medieval_Scene",3},
      {"PVP_Tundra",10},
      {"_Mars",13},
      {"PVP_Space_Asteroid", 11}
    };

    public void OnJoinGame()
    {
        if (!bStartingGame)
        {
            UIManager.instance.ScreenClickedAnalytics("MP");
            
            // Starts the match before setting the flag, then reports the player's trophy count to
            // the backend.
            GameManager.Instance.StartMultiplayerMatch();
            bStartingGame = true;
            GlobalAppData.instance.GetBackendManager().TouchMPStatus(GlobalAppData.instance.playerProfile.trophies);
        }
    }

    void ChallengeButtonClick(string challengeID)
    {
        OnButtonPressed("challenges");
    }

    /// <summary> Called by fight screen buttons </summary>
    public void OnButtonPressed(string cmd)
    {
        UIManager.instance.ScreenClickedAnalytics(cmd);
        // If conditional tutorial active and cmd does not match any of them, skip any other features.
        if (UIManager.instance.currentConditionalTutorial != null && !UIManager.instance.ConditionalTutorialButtonCheck(cmd))
        {
            return;
        }


        

        // Unknown commands and "tournament" do nothing here but still pass through analytics and
        // tutorial completion.
        switch(cmd)
        {
            case "news":
              newsPopup.Initialise();
              // Opening news hides the unread badge until a later poll reports unread messages
              // again.
              inboxMessageCounterTF.transform.parent.gameObject.SetActive(false);
            break;
            case "ladder":
                ladderPopup.Initialise();
                break;
            case "achievements":
                achievementPopup.Initialise();
                break;
            case "tournament":
                break;
            case "options":
                optionsPopup.SetActive(true);
                break;
            case "profile":

                ClanInfo myClanInfo = null;
                // Clan details are passed only when the current clan has a name; otherwise the
                // profile popup receives null.
                if(ClanData.Current != null && !string.IsNullOrEmpty(ClanData.Current.clanName))
                {
                  myClanInfo = new ClanInfo(){
                    ClanName = ClanData.Current.clanName,
                    ClanEmblemId = ClanData.Current.emblemID,
                    MemberRank = ClanData.Current.GetMyRole()
                  };
                }

                UIManager.instance.ShowPlayerProfilePopup(GlobalAppData.instance.playerProfile, myClanInfo, false, true);

                
            break;
            case "challenges":
              challengesPopup.Initialise();
            break;
            case "campaign":
                OnStartSinglePlayer();
                break;
            case "multiplayer":
                OnJoinGame();
                break;

        }

        // Has to have a check for it because if it is not the case, 
        //the 'fight' tutorial also triggers the 'deck' or 'shop' tutorial.
        UIManager.instance.CompleteConditionalTutorial(cmd);
    }

    void ProcessBan()
    {
      GlobalAppData globalAppData = GlobalAppData.instance;
      ProfileData profilaData = globalAppData.playerProfile;
      if(!string.IsNullOrEmpty(profilaData.banUntil))
      {
        // The stored text is parsed with DateTime.Parse and compared against server time rather
        // than device time. A ban date already passed shows nothing.
        DateTime banUntil = DateTime.Parse(profilaData.banUntil);
        DateTime currentTime = globalAppData.GetServerTime();
        if(currentTime < banUntil)
        {
          PopupData popupData = new PopupData();
          string dateTimeText = string.Format("{0} {1}", banUntil.ToShortDateString(), banUntil.ToShortTimeString());
          
          string time = string.Format(StringUtility.GetLocalizedString("Ban_message"), dateTimeText);
          popupData.bCancel = false;
          popupData.bodyText = time;
          popupData.headerText = StringUtility.GetLocalizedString("Err_warning");
          // Any answer quits after 0.1 seconds through Invoke by method name, so QuitGame must
          // keep that exact name.
          popupData.callback = (ok) =>
          {
            Invoke("QuitGame", 0.1f);
            return;
          };

          if (GlobalAppData.instance != null)
            GlobalAppData.instance.ShowPopup(popupData);
        }
      }
    }

    void QuitGame()
    {
      Application.Quit();
    }
}
