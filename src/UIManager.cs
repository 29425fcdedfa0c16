/*
 * Drives the main menu. Start waits for unused assets to unload and notifies GameManager. It then
 * shows a maintenance or update popup, asks for a username, or goes straight to StartUI, which
 * sets up the header, cameras and screens and checks the clan level. Awake sets a static instance
 * only when none exists, and OnDestroy clears it. The class also runs conditional tutorials: each
 * id starts at most once, one is active at a time, and completing it restores footer interaction.
 * Other members forward header XP and currency changes, record up to 20 screen clicks, and cache
 * sprites downloaded by URL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Deltation;
using UnityEngine.Assertions;
using TrueSync;
using UnityEngine.Purchasing;
using System;

public class UIManager : MonoBehaviour
{
    [SerializeField] TalkingHeadUIPopupHandler talkingHeadPopup = null;

    /// <summary>
    /// Set only by the first instance to wake, and set back to null in OnDestroy.
    /// </summary>
    public static UIManager instance = null;

    [SerializeField]
    private GameObject loadingOverlay;

    [SerializeField] private MenuScreenScrollManager screenNavigationManager = null;
    [SerializeField] private ScreenHandlerBase[] screens = null;

    [SerializeField] private HeaderHandler headerInstance = null;

    [SerializeField] private GameObject footer = null;

    /// <summary>
    /// Loaded lazily in ScreenClickedAnalytics from a colon-joined PlayerPrefs string, and capped
    /// at 20 entries.
    /// </summary>
    List<string> firstButtonsClicked;

    [SerializeField] private EnterNamePopup usernameEntryPopup = null;

    [SerializeField] private Camera BackgroundCamera = null;
    [SerializeField] private Camera MainCamera = null;

    [SerializeField] RaycastBlockerHandler RaycastBlocker = null;
    [SerializeField] FooterBlockerHandler FooterBlocker = null;
    [SerializeField] private GameObject playerLevelUpPopup = null;
    [SerializeField] private PlayerProfilePopup playerProfilePopup = null;

    [SerializeField] RectMask2D RectMast = null;

    /// <summary>
    /// Searched by id in ToggleTutorialAnimForID, so every entry sharing an id is toggled together.
    /// </summary>
    [SerializeField] List<ConditionalTutorialAnimHandler> conditionalTutorialAnims;

    /// <summary>
    /// The single active conditional tutorial. Null means none, and ConditionalTutorialCallback
    /// refuses to start another while this is set.
    /// </summary>
    public ConditionalTutorialData currentConditionalTutorial { get; private set; }
    [SerializeField] TalkingHeadUIPopupHandler endOfNUFTalkingHead = null;

    /// <summary>
    /// Compared with button indices in OnButtonPressed and with a tutorial's screenIndex. In this
    /// class, -2 is used for the store and 1 for the clan screen.
    /// </summary>
    public int currentActiveScreen = 0;
    /// <summary>
    /// Once the store highlight is turned off, this latch makes setStoreHighlight ignore every
    /// later call.
    /// </summary>
    bool storeGotAlreadyClicked = false;
    [SerializeField] GameObject storeHighlight;

    bool clanGotAlreadyClicked = false;
    [SerializeField] GameObject clanHighlight;

    public CommanderInfoPopupHandler NewCommanderPopup;

    public ShareReplayPopupHandler ShareReplayPopup;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        //Disable multitouch - Made this the solution for dealing with Dragonite being able to fire multiple cards per click
        Input.multiTouchEnabled = false;

        // The loading overlay stays up from Awake until StartUI, or a conditional tutorial
        // callback, turns it off.
        ToggleScreenOverlay(true);
    }

    IEnumerator Start()
    {
        // Polls each frame until Resources.UnloadUnusedAssets has finished, then announces that
        // the menu has loaded.
        AsyncOperation unloadTask = Resources.UnloadUnusedAssets();

        while (!unloadTask.isDone)
            yield return null;

        GameManager.Instance.FireOnMenuLoaded();

        RectMast.enabled = true;

        //wait for anchor pos to be applied
        yield return new WaitForSeconds(0.1f);

        // Maintenance wins over an available update, and both paths skip StartUI, leaving the menu
        // unstarted.
        if (BackendManager.IsRunningMaintenance)
        {
            AlmeliaUtility.OpenMaintenancePopup();
        }
        else if (BackendManager.IsUpdateAvailable)
        {
            AlmeliaUtility.OpenUpdatePopup();
        }
        else // we are not running maintenance
        {
            // With an empty username the name popup opens, and StartUI runs later through
            // EnterNameCallback and OnNUFComplete.
            if (string.IsNullOrEmpty(GlobalAppData.instance.playerProfile.username))
            {
                usernameEntryPopup.Initialise(new System.Action<bool>(EnterNameCallback));
            }
            else
            {
                StartUI();
            }
        }

        // Registered on every branch, so returning from pause always restarts the app. The -1 is
        // passed as is.
        GlobalAppData.instance.SetAppReturnFromPauseAction(() =>
        {
            AlmeliaUtility.RestartApp();
        }, -1);

        yield return null;
    }

    void StartUI()
    {
        GlobalAppData.instance.playerProfile.currentHand = GlobalAppData.instance.activeDeckIndex;

        headerInstance.Initialise();

        SetCameraActivationState(true);

        EnableUI();

        InitialiseScreens();

        // The overlay is hidden only after the header, cameras and screens are initialised.
        ToggleScreenOverlay(false);

        Debug.Log("Last Showen clan level up popup at: " + PlayerPrefs.GetInt("clanLevelUpPopupShowenAtLevel"));

        // Cached clan data is checked at once; otherwise it is requested and checked in the
        // callback, which ignores a null result.
        if (ClanData.Current != null)
            CheckClanLevelUp(ClanData.Current);
        else
            GlobalAppData.instance.RequestPlayerClanInfo((data) => { CheckClanLevelUp(data); });


    }

    void OnDestroy()
    {
        instance = null;

        // Unity's implicit bool is false for a destroyed object, so the pause action is reset only
        // while GlobalAppData still exists.
        if (GlobalAppData.instance)
            GlobalAppData.instance.SetAppReturnFromPauseAction(null, -1);
    }

    void CheckClanLevelUp(ClanData data)
    {
        if (data == null)
            return;

        // GetInt returns 0 when the key is absent, so any clan above level 0 counts as new until
        // the key is written. For example, a stored 3 with clan level 4 sets the highlight. This
        // method never writes the key.
        if (PlayerPrefs.GetInt("clanLevelUpPopupShowenAtLevel") < data.clanLevel)
        {
            GlobalAppData.instance.clanLevelUp = true;

            setClanHighlight(true);
        }
    }

    public void openPlayerLevelUpPopup()
    {
        playerLevelUpPopup.gameObject.SetActive(true);
    }

    public void SetUIInteractionState(bool newState, bool showSpinner = true)
    {
        // The state is inverted: allowing interaction hides the raycast blocker, and the spinner
        // flag only matters while blocking.
        RaycastBlocker.SetShowState(!newState, showSpinner);
    }

    public void SetFooterInteractableState(bool newState, FooterBlockerHandler.BlockType type = FooterBlockerHandler.BlockType.None)
    {
        FooterBlocker.SetInteractabilityState(type, newState);
        // Screen dragging always follows the footer's interactable state.
        SetAllowDragging(newState);
    }

    public void SetHeaderInteractableState(bool newState)
    {
        headerInstance.SetInteractableState(newState);
    }

    void SetAllowDragging(bool newState)
    {
        screenNavigationManager.SetAllowDragging(newState);
    }

    void EnterNameCallback(bool bSuccess)
    {
        // A false result does nothing, so the loading overlay from Awake stays up.
        if (bSuccess == true)
        {
            GlobalAppData gApp = GlobalAppData.instance;

            BackendManager b = GlobalAppData.instance.GetBackendManager();

            b.GetUserData((bool success, ProfileData profile) =>
            {
                // A failed fetch keeps the stored profile, and the menu still starts.
                if (success)
                {
                    gApp.playerProfile = profile;
                }

                    // A stored value of 1 goes straight to StartUI. Any other value, or a missing
                    // key, first shows the end-of-tutorial talking head, whose callback is
                    // OnNUFComplete.
                    if (PlayerPrefs.HasKey("SkippedTutorial"))
                    {
                        int hasSkipablePref = PlayerPrefs.GetInt("SkippedTutorial");

                        if(hasSkipablePref == 1)
                        {
                            OnNUFComplete();
                        }
                        else
                        {
                            endOfNUFTalkingHead.Initialise("tut_end", OnNUFComplete);
                        }
                    }
                    else
                    {
                        endOfNUFTalkingHead.Initialise("tut_end", OnNUFComplete);
                    }
            });
        }
    }
    void OnNUFComplete()
    {
        StartUI();
    }

    #region ScreenControls

    public void SetCameraActivationState(bool newActivationState)
    {
        BackgroundCamera.gameObject.SetActive(newActivationState);
        MainCamera.gameObject.SetActive(newActivationState);
    }

    public void HideUI(bool bHideHeader = false, bool bHideFooter = false)
    {
        // Screen navigation is always hidden, while the header and footer stay visible unless
        // their flags ask to hide them.
        screenNavigationManager.gameObject.SetActive(false);
        headerInstance.gameObject.SetActive(!bHideHeader);
        footer.SetActive(!bHideFooter);
    }

    public void EnableUI()
    {
        screenNavigationManager.gameObject.SetActive(true);
        headerInstance.gameObject.SetActive(true);
        footer.SetActive(true);

        // Footer button setup runs only after the navigation, header and footer are all active
        // again.
        screenNavigationManager.InitialiseFooterButton();
    }

    public void ConditionalTutorialCheck(string cmd)
    {
        ExternalConditionalButtonCheck(cmd);
    }

    #endregion

    #region ScreenManipulation
    void InitialiseScreens()
    {
        // Every screen is initialised before the navigation manager's Setup runs.
        foreach(ScreenHandlerBase screen in screens)
        {
            screen.Initialise();
        }

        screenNavigationManager.Setup();
    }

    public void ReinitialiseScreen(int index)
    {
        // Calls OnScreenActivate on the first screen whose Index matches; when none matches,
        // nothing happens.
        foreach (ScreenHandlerBase screen in screens)
        {
            if (screen.Index == index)
            {
                screen.OnScreenActivate();
                break;
            }
        }
    }

    public void ReInitialiseDeckScreen(bool bSoftReset = false)
    {
        foreach (ScreenHandlerBase screen in screens)
        {
            // Every DeckScreenHandler in the list is reset, with SoftInitialise for a soft reset
            // and a full Initialise otherwise.
            if (screen is DeckScreenHandler)
            {
                if (bSoftReset)
                {
                    (screen as DeckScreenHandler).SoftInitialise();
                }
                else
                {
                    screen.Initialise();
                }
            }
        }
    }
    #endregion

    #region UIManipulation
    public void UpdateHeaderXP(int newXP)
    {
        headerInstance.AddXP(newXP);
    }

    /// <summary>
    /// The Give variants pass a screen start position to the header along with the amount; the
    /// Update variants pass only the amount.
    /// </summary>
    public void GiveHeaderXP(int newXP, Vector2 startPos)
    {
        headerInstance.AddXP(newXP, startPos);
    }

    public void UpdateHeaderSC(int sc)
    {
        headerInstance.AddSC(sc);
    }

    public void GiveHeaderSC(int sc, Vector2 startPos)
    {
        headerInstance.AddSC(sc, startPos);
    }

    public void UpdateHeaderHC(int hc)
    {
        headerInstance.AddHC(hc);
    }

    public void GiveHeaderHC(int hc, Vector2 startPos)
    {
        headerInstance.AddHC(hc, startPos);
    }

    public void RefreshHeader()
    {
        headerInstance.Initialise();
    }

    public void OnButtonPressed(int index)
    {
        // Pressing index 1 while the clan tutorial is active completes that tutorial before any
        // navigation.
        if (currentConditionalTutorial != null && currentConditionalTutorial.buttonID == "clan" && index == 1)
        {
            CompleteConditionalTutorial("clan");
        }

        // Navigation and the clearing of the store (-2) and clan (1) highlights happen only when
        // the index differs from currentActiveScreen.
        if (index != currentActiveScreen)
        {
            screenNavigationManager.OnNavigationButtonPressed(index, false);

            if(index == -2)
            {
                setStoreHighlight(false);
            }

            if (index == 1)
            {
                setClanHighlight(false);
            }
        }
    }

    public void ToggleScreenOverlay(bool bActive = true)
    {
        loadingOverlay.gameObject.SetActive(bActive);
    }

    public void ScreenClickedAnalytics(string screenName)
    {
        if (firstButtonsClicked == null)
        {
            firstButtonsClicked = new List<string>();
            //retrieve buttons that have already been saved to playerprefs

            string buttonClickedString = PlayerPrefs.GetString("firstButtonsClicked");

            // Splitting the saved colon-joined string on ':' restores the list recorded in earlier
            // sessions.
            firstButtonsClicked = getListForString(buttonClickedString);
        }

        // At 20 entries the method returns before sending to the backend or saving.
        if (firstButtonsClicked.Count >= 20)
        {
            return;
        }

        Debug.Log("Clicked: " + screenName);

        firstButtonsClicked.Add(screenName);

        Stratosphere.PlayerBehaviorRequest request = new Stratosphere.PlayerBehaviorRequest();

        request.firstButtonsClicked = firstButtonsClicked;

        // The whole list is sent on each click and then saved back to PlayerPrefs.
        BackendAPIWrapper.SendPlayerBehaviorData(request);

        PlayerPrefs.SetString("firstButtonsClicked", getStringForList(firstButtonsClicked));
    }

    /// <summary>
    /// Joins the entries with ':' and adds no trailing separator, so ["a","b"] becomes "a:b".
    /// </summary>
    string getStringForList(List<string> list)
    {
        string finalString = string.Empty;

        for (int i = 0; i < list.Count; i++)
        {
            finalString += list[i];

            if (i < list.Count - 1)
            {
                finalString += ":";
            }
        }

        return finalString;
    }

    List<string> getListForString(string listString)
    {
        string[] buttonsClickedSplit = listString.Split(':');

        List<string> finalList = new List<string>(buttonsClickedSplit);

        return finalList;
    }

    #endregion

    public void GetAndShowPlayerProfileForName(string username, System.Action successCallback)
    {

        // The popup opens with clickedFromClan set to true, and successCallback runs after it. The
        // error callback does nothing.
        BackendManager.Instance.GetPlayerData(username, PlayerSearchType.ByName, (ProfileData receivedProfile, ClanInfo clanInfo, bool isOwnProfile) =>
        {
            UIManager.instance.ShowPlayerProfilePopup(receivedProfile, clanInfo, true, isOwnProfile);
            successCallback();
        }, (errorMsg) =>
        {

        });
    }
    public void GetAndShowPlayerProfileForId(string playerId, bool isClanLadder, System.Action successCallback)
    {
        // isClanLadder is passed to the popup as its clickedFromClan argument.
        BackendManager.Instance.GetPlayerData(playerId, PlayerSearchType.ByID, (ProfileData receivedProfile, ClanInfo clanInfo, bool isOwnProfile) =>
        {
            UIManager.instance.ShowPlayerProfilePopup(receivedProfile, clanInfo, isClanLadder, isOwnProfile);
            successCallback();
        }, (errorMsg) =>
        {

        });
    }

    public void ShowPlayerProfilePopup(ProfileData profile, ClanInfo clanInfo, bool clickedFromClan, bool isLocalProfile)
    {
        playerProfilePopup.Initialise(profile, clanInfo, clickedFromClan, isLocalProfile);
    }

    public void GotToStoreAndViewCurrencyBundles()
    {
        // The flag is set before navigating to the store index -2, so the store can read it when
        // it opens.
        GlobalAppData.instance.bScrollToCurrency = true;
        screenNavigationManager.OnNavigationButtonPressed(-2, true);
    }

    public void ToggleTutorialAnimForID(string id, bool bActive)
    {
        foreach(ConditionalTutorialAnimHandler anim in conditionalTutorialAnims)
        {
            if(id == anim.id)
            {
                anim.anim.SetActive(bActive);
            }
        }
    }

    /// <summary>
    /// Once this is called with false it latches, and every later call is ignored.
    /// </summary>
    public void setStoreHighlight(bool setTo)
    {
        if (!storeGotAlreadyClicked)
        {
            storeHighlight.SetActive(setTo);

            if (!setTo)
            {
                storeGotAlreadyClicked = true;
            }
        }
    }

    public void setClanHighlight(bool setTo)
    {
        if (!clanGotAlreadyClicked)
        {
            clanHighlight.SetActive(setTo);

            if (!setTo)
            {
                clanGotAlreadyClicked = true;
            }
        }
    }

    #region ConditionalTutorials
    public void CheckForConditionalTutorial(string conditionalID)
    {
        // Runs at most once per id while it is absent from completedConditionalTutorialSteps. The
        // dictionary indexer throws KeyNotFoundException for an unknown id. The id is recorded
        // even when the callback returns early.
        if (!GlobalAppData.instance.completedConditionalTutorialSteps.Contains(conditionalID))
        {
            ConditionalTutorialData data = GlobalAppData.instance.conditionTutorialDataDic[conditionalID];

            // The overlay is shown while the callback runs, and the callback hides it again on
            // every path except the footer-blocker return.
            ToggleScreenOverlay(true);

            ConditionalTutorialCallback(data);

            GlobalAppData.instance.completedConditionalTutorialSteps.Add(conditionalID);
        }
    }

    void ConditionalTutorialCallback(ConditionalTutorialData data)
    {
        if (data != null)
        {
            if(FooterBlocker == null) //if footerBlocker is destroyed, we should be going back to mainmenu
            {
                return;
            }

            if (currentConditionalTutorial != null)//if a conditional tutorial is already active
            {
                ToggleScreenOverlay(false);
                return;
            }

            currentConditionalTutorial = data;

            // Switches to the tutorial's screen through OnButtonPressed, which also applies that
            // method's clan and highlight handling.
            if (currentConditionalTutorial.screenIndex != currentActiveScreen)
            {
                OnButtonPressed(currentConditionalTutorial.screenIndex);
            }

            ShowTalkingHeadPopup(data.stringID, null);

            ToggleTutorialAnimForID(data.uniqueID, true);

            // The footer and screen dragging stay blocked until CompleteConditionalTutorial
            // re-enables them.
            SetFooterInteractableState(false, FooterBlockerHandler.BlockType.None);

            if(currentConditionalTutorial.buttonID == "clan")
            {
                //if this is the clan tutorial, allow for scrolling of the footor
                FooterBlocker.Deactivate();
            }
        }

        // Runs on every path except the footer-blocker early return, which leaves the overlay on.
        ToggleScreenOverlay(false);
    }

    public void ExternalConditionalButtonCheck(string cmd)
    {
        if (currentConditionalTutorial == null)
            return;

        string buttonId = currentConditionalTutorial.buttonID;

        // string.Compare returns 0 only for equal strings, so the tutorial completes only when cmd
        // matches its button id.
        if (string.Compare(buttonId, cmd) == 0)
        {
            CompleteConditionalTutorial();
        }
    }

    /// <summary>
    /// Returns true when the active tutorial has no button id, or when buttonPressed matches that
    /// id.
    /// </summary>
    public bool ConditionalTutorialButtonCheck(string buttonPressed)
    {
        string buttonId = currentConditionalTutorial.buttonID;
        if(string.IsNullOrEmpty(buttonId))
        {
            //used for conditional tutorials that don't rely on a button being pressed, eg. headerClick, CalledOutCards, UnitCall
            //No need to check if this tutorial is active, we just need to return that an active tutorial is important!
            return true;
        }
        else if (string.Compare(buttonPressed, buttonId) == 0)
        {
            //this pressed screen is actually the conditional tutorial we are looking for
            return true;
        }
        else
        {
            return false;
        }
    }

    public void CompleteConditionalTutorial(string buttonPressed)
    {
            if (currentConditionalTutorial != null)
            {
                string buttonId = currentConditionalTutorial.buttonID;
                // An empty button id never matches here, so such tutorials must be completed
                // through the parameterless overload.
                if (!string.IsNullOrEmpty(buttonId) && string.Compare(buttonId, buttonPressed) == 0)
                {
                    instance.ToggleTutorialAnimForID(currentConditionalTutorial.uniqueID, false);

                    CompleteConditionalTutorial(); ;
                }
            }
        
    }

    public void CompleteConditionalTutorial()
    {
        // The tutorial is cleared only when a backend manager is available. Otherwise
        // currentConditionalTutorial stays set.
        if (currentConditionalTutorial != null)
        {
            BackendManager bManager = GlobalAppData.instance.GetBackendManager();
            if (bManager != null)
            {
                bManager.UpdateConditionalTutorial(currentConditionalTutorial.uniqueID, true);

                talkingHeadPopup.ClosePopup(true);

                //This could still be active if we are using CompleteConditionalTutorial without index checking
                instance.ToggleTutorialAnimForID(currentConditionalTutorial.uniqueID, false);

                currentConditionalTutorial = null;
            }
        }

        // Runs even when no tutorial is active, so any call re-enables the footer and dragging.
        instance.SetFooterInteractableState(true, FooterBlockerHandler.BlockType.None);
    }

    public void ForceCompleteConditionalTutorial(string uniqueID)
    {
        //This is to complete conditional tutorials which are about getting stuff, like clan.
        //Since the info is needed clientside, we don't want to actually use the above method to complete and just want to update the backend
        BackendManager bManager = GlobalAppData.instance.GetBackendManager();
        if (bManager != null)
        {
            // Only marks the tutorial done on the backend, and leaves currentConditionalTutorial
            // and the footer untouched.
            bManager.UpdateConditionalTutorial(uniqueID, true);
        }
    }

    protected void ShowTalkingHeadPopup(string textID, Action callback)
    {
        talkingHeadPopup.Initialise(textID, callback);
    }

    protected void CloseTalkingHeadPopup()
    {
        talkingHeadPopup.ClosePopup(true);
    }
    #endregion

    #region ExternalAssets

    public void LoadSpriteFromServerOrCache(Image iconHolder, string url)
    {
        // Sprites are cached in GlobalAppData keyed by URL, and a cache hit is assigned in the
        // same call.
        if (GlobalAppData.instance.downloadedSprites.ContainsKey(url))
        {
            Sprite newSprite = GlobalAppData.instance.downloadedSprites[url];
            if (iconHolder != null)
            {
                iconHolder.sprite = newSprite;
            }
        }
        else
        {
            // On a miss, each call starts its own download, so two requests for the same URL
            // download it twice.
            StartCoroutine(LoadSprite(iconHolder, url));
        }

    }

    IEnumerator LoadSprite(Image iconHolder, string url)
    {
        WWW imageWWW = new WWW(url);

        yield return imageWWW;

        // The sprite covers the whole downloaded texture, with its pivot at the bottom-left corner
        // (0,0).
        Sprite icon = Sprite.Create(imageWWW.texture, new Rect(0, 0, imageWWW.texture.width, imageWWW.texture.height), new Vector2(0, 0));

        // When parallel downloads of one URL finish, only the first sprite is cached; the check
        // stops Add from throwing on a duplicate key.
        if (!GlobalAppData.instance.downloadedSprites.ContainsKey(url))
        {
            GlobalAppData.instance.downloadedSprites.Add(url, icon);
        }

        // The target Image may be null or destroyed by the time the download finishes.
        if (iconHolder != null)
        {
            iconHolder.sprite = icon;
        }
    }
    #endregion
}
