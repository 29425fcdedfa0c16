/*
 * Runs the startup sequence behind the splash screen, filling a loading bar along the way. Start
 * sets the frame rate and resolution, then HandleLogin starts game-data preparation, whose result
 * arrives in OnDataReady; on success that logs in, and a successful login runs
 * LoadAdditionalDataAndGoToNextScene. That coroutine fires four requests, each of which bumps
 * thingsLoaded, waits for all four plus a delay, and then LoadNextMission waits on the profile and
 * data events before NextScene picks the scene. ShowCriticalErrorPopup sets HasCriticalError,
 * which stops LoadNextMission and holds NextScene before it loads a scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScreenHandler : MonoBehaviour
{
    /// <summary>
    /// Set only when the popup exists; nothing in this class clears it.
    /// </summary>
    private bool HasCriticalError { get; set; }

    /// <summary>
    /// ready comes from setReady and sucess from OnDataReady; HandleLogin waits for both.
    /// </summary>
    private bool ready = false;
    private bool sucess = false;
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Text gameVersionTF;

    [SerializeField]
    private Text playerIDTF;

    [SerializeField]
    private SystemPopup popupWindow;

    [SerializeField]
    private Image loadingBar;

    /// <summary>
    /// Must equal the number of requests in LoadAdditionalDataAndGoToNextScene that call
    /// incrementThingsLoaded, which is four.
    /// </summary>
    int thingsToLoad = 4;
    int thingsLoaded = 0;

    public SkipTutorialPopupHandler SkipTutorialPopup;

    /// <summary>
    /// Seconds to wait after all four requests have finished.
    /// </summary>
    public float WaitTimeBeforeLoadingGame = 2;

    void Awake()
    {
    }

    void Start()
    {
        LogUtil.Info("[SSLog] SplashScreen.Start");

        AdjustFrameRate();
        AdjustResolution();

        loadingBar.fillAmount = 0;

        StartCoroutine(HandleLogin());
    }

    private void SetAdditionalDataForCrashlytics()
    {
    }

    private IEnumerator HandleLogin()
    {
        // Runs in its own coroutine; the code below continues without waiting for it.
        StartCoroutine(GlobalAppData.instance.PrepareGameData(OnDataReady));

        gameVersionTF.gameObject.SetActive(true);
        gameVersionTF.text = "Version: " + GameVersion.GetGameVersionString();

        string id = PlayerPrefs.GetString("playerID");
        if (!string.IsNullOrEmpty(id))
        {
            playerIDTF.text = "ID: " + id;
            playerIDTF.gameObject.SetActive(true);
        }
        else
        {
            playerIDTF.gameObject.SetActive(false);
        }

        //waiting for login to finish.
        yield return new WaitUntil(() => ready && sucess);
    }

    public void ShowCriticalErrorPopup(string strHeader, string strMessage)
    {
        if (popupWindow)
        {
            popupWindow.ShowPopup(true, strHeader, strMessage, null, null);
            HasCriticalError = true;
        }
    }

    private void DisableLog()
    {
        // With the filter at Assert, Log and Warning messages are dropped. Only the
        // HandleProfileLoaded path calls this.
        var logger = Debug.unityLogger;
        logger.filterLogType = LogType.Assert;
    }

    public void setReady()
    {
        ready = true;
    }

    void OnDataReady(bool bSuccess)
    {
        // Unity's overloaded equality treats a destroyed object as null, so a callback that
        // arrives after this object is gone does nothing.
        if (this == null)    return;

        // The offline popup does not stop the code below, which still acts on bSuccess.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string strHeader = StringUtility.GetLocalizedString("Err_header");
            if (string.IsNullOrEmpty(strHeader))
                strHeader = "Error";
            string strMsg = StringUtility.GetLocalizedString("Err_noConnection");
            if (string.IsNullOrEmpty(strMsg))
                strMsg = "Unable to contact server. You need to have an internet connection. Retry?";
            ShowCriticalErrorPopup(strHeader, strMsg);
        }

        sucess = bSuccess;
        if (bSuccess)
        {
            // IAP is set up only once data preparation has succeeded.
            IAPHelper.Instance.Initialize();

            GlobalAppData.instance.GetBackendManager().StartLogin(loginSuccess =>
            {
                if (loginSuccess)
                {
                    StartCoroutine(LoadAdditionalDataAndGoToNextScene());
                }
                else
                {
                    // After a failed login nothing retries, and HasCriticalError keeps the game
                    // from leaving the splash screen.
                    ShowCriticalErrorPopup(StringUtility.GetLocalizedString("Err_header"),
                            StringUtility.GetLocalizedString("Err_loginFailed"));
                    LogUtil.Error("[SSLog] LoginFailed. ProfileIsReady:" + BackendManager.ProfileIsReady + ", ErrorCode:" +
                              BackendManager.GetLastError() + ", Server Available: " +
                              GlobalAppData.instance.GetBackendManager().IsAvailable());
                }
            });
        }
        else
        {
            //Something went wrong
            string strHeader = "Error";
            string strMsg = "Failed to load data";
            ShowCriticalErrorPopup(strHeader, strMsg);
            Debug.LogError("ERROR LOADING DATA");
        }
    }

    void incrementThingsLoaded()
    {
        thingsLoaded++;
        // The 1.0F forces float division; for example 3 of 4 loaded gives 0.75, where integer
        // division would give 0.
        loadingBar.fillAmount = 1.0F * thingsLoaded / thingsToLoad;
    }

    IEnumerator LoadAdditionalDataAndGoToNextScene()
    {
        BackendManager server = BackendManager.Instance;
        GlobalAppData gApp = GlobalAppData.instance;

        if (animator != null)
        {
            // The animator is optional, and the requests below start whether or not it exists.
            animator.SetTrigger("finish");
        }

        server.GetAllConditionalTutorials(result =>
        {
            GlobalAppData.instance.completedConditionalTutorialSteps = result;
            incrementThingsLoaded();
        });

        gApp.RequestLuckyBoxStatusData(ChestDataCallback);

        gApp.RequestPlayerClanInfo(OnClanInfoLoaded);

        gApp.RequestInboxStatus(OnInboxStatusLoaded);

        // This request is not counted in thingsLoaded, so it does not hold up the scene change.
        server.PartialUpdateUserConfig("langID", GlobalAppData.instance.LocalisationID.ToString(), success =>
            {
                if (success)
                {
                }
            });

        // If any counted request never calls back, this waits forever.
        yield return new WaitUntil(() => thingsLoaded == thingsToLoad);

        yield return new WaitForSeconds(WaitTimeBeforeLoadingGame);

        LoadNextMission();

    }

    void ChestDataCallback(bool bSuccess, LuckyBox.LuckyBoxStatus chestData)
    {
        if (bSuccess == true)
        {
            incrementThingsLoaded();
        }
        else
        {
            // A failed lucky-box request is retried at once with no limit, and only a success
            // increments the counter.
            GlobalAppData.instance.RequestLuckyBoxStatusData(ChestDataCallback);
        }
    }

    private void OnClanInfoLoaded(ClanData clanData)
    {
        incrementThingsLoaded();
    }

    private void OnInboxStatusLoaded(InboxStatus status)
    {
        incrementThingsLoaded();
    }

    void LoadNextMission()
    {
        if (HasCriticalError)
        {
            return;
        }

        // If either condition is missing, both events are subscribed. Whichever handler finds the
        // other condition already met removes the other subscription and starts NextScene.
        if (!BackendManager.ProfileIsReady || GlobalAppData.instance.status != GlobalAppData.DataStatus.Ready)
        {
            BackendManager.OnPlayerProfileLoaded += HandleProfileLoaded;
            GlobalAppData.instance.OnDataReady += HandleDataReady;
        }
        else
        {
            StartCoroutine(NextScene());
            return;
        }
    }

    private void HandleDataReady()
    {
        GlobalAppData.instance.OnDataReady -= HandleDataReady;
        if (BackendManager.ProfileIsReady)
        {
            BackendManager.OnPlayerProfileLoaded -= HandleProfileLoaded;
            StartCoroutine(NextScene());
        }
    }

    private void HandleProfileLoaded()
    {
        BackendManager.OnPlayerProfileLoaded -= HandleProfileLoaded;

        if (GlobalAppData.instance.status == GlobalAppData.DataStatus.Ready)
        {
            GlobalAppData.instance.OnDataReady -= HandleDataReady;
            DisableLog();
            StartCoroutine(NextScene());
        }
    }

    private IEnumerator NextScene()
    {
        SetAdditionalDataForCrashlytics();

        // The tutorial counts as done when its completion mission appears in the player's campaign
        // stats.
        string tutorialCompleteID = GlobalAppData.instance.globalVariableDictionary.TutorialCompleteMission();
        Dictionary<String, int> campaignMissionList = GlobalAppData.instance.playerProfile.campaignMissionStats;
        bool DEBUG_tutorialCompleted = campaignMissionList != null ? campaignMissionList.ContainsKey(tutorialCompleteID) : false;

        // Holds the scene change while a critical error popup is flagged.
        yield return new WaitUntil(() => !HasCriticalError);

        string sceneName = GameManager.c_sceneMainMenu;

        // Completed tutorial goes to the main menu, no campaign stats at all shows the skip popup,
        // and partial progress goes to the tutorial menu.
        if (DEBUG_tutorialCompleted == false)
        {
            if (campaignMissionList == null || campaignMissionList.Count == 0)
            {
                // Add dialoge to allow first-time user to skip tutorial:
                var config = new SkipTutorialPopupHandler.Config()
                {
                    OkButtonName = StringUtility.GetLocalizedString("ui_Play"),
                    CancelButtonName = StringUtility.GetLocalizedString("ui_Skip"),
                    HeaderName = StringUtility.GetLocalizedString("ui_Welcome"),
                    BodyContent = StringUtility.GetLocalizedString("ui_Skip_TutorialMsg1"),
                    ShowSpinner = false,
                    NewState = SkipTutorialPopupHandler.SkipState.WelcomeMsg
                };

                bool popupIsDone = false;
                // Playing sets a single-player match config for the first tutorial mission and
                // loads its scene; skipping keeps the main menu. Both choices store
                // SkippedTutorial.
                SkipTutorialPopup.Show(config, playTutorial =>
                    {
                        if (playTutorial)
                        {
                            var tutorialMissionIds = GlobalAppData.instance.globalVariableDictionary.TutorialMissionIds();
                            var tutorialMissionId = tutorialMissionIds[0];
                            GameManager.Instance.CurrentMatchConfig = MatchConfig.GetMatchConfig(tutorialMissionId, MatchType.SinglePlayer);
                            sceneName = GameManager.Instance.CurrentMatchConfig.MatchScene;
                            PlayerPrefs.SetInt("SkippedTutorial", 0);
                        }
                        else
                        {
                            PlayerPrefs.SetInt("SkippedTutorial", 1);
                        }
                        popupIsDone = true;
                    });

                // sceneName is captured by the popup callback, so a change made there is used by
                // the load below.
                yield return new WaitUntil(() =>
                    {
                        const bool done = true;
                        return popupIsDone == done;
                    });
            }
            else
            {
                sceneName = GameManager.c_tutorialMenu;
            }
        }

        yield return SceneManager.LoadSceneAsync(sceneName);

        // ready is reset after the new scene has loaded.
        ready = false;
        yield return null;
    }

    void AdjustResolution()
    {
        Resolution resolution = Screen.currentResolution;
        Debug.Log("[SSLog] Current Resolution: " + resolution);

        // Example: a 1440x3040 screen gets 0.75, and with reduced graphics a further 0.5, so 0.375
        // gives 540x1140.
        float scaleFactor = 1;
        if (resolution.height > 2000)
        {
            scaleFactor = 0.75f;
        }

        // The static flag makes sure the halving happens only once, even if this screen starts
        // again.
        if (PlayerPrefs.GetInt("UseReducedGraphics") == 1 && !GameManager.AppliedReducedResolution && resolution.height > 1000)
        {
            scaleFactor *= 0.5f;
            GameManager.AppliedReducedResolution = true;
        }

        resolution.width = (int)(resolution.width * scaleFactor);
        resolution.height = (int)(resolution.height * scaleFactor);

        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
        Debug.Log("[SSLog] Adjust Resolution - New Resolution: " + Screen.currentResolution);
    }

    void AdjustFrameRate()
    {
        // The engine treats this as a target, not a guaranteed rate.
        Application.targetFrameRate = 120;
    }
}
