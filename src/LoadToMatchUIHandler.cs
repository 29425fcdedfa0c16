/*
 * Runs the loading screen shown while a match starts. In multiplayer it may start a stopwatch with
 * a randomized timeout that falls back to a match against an NPC, waits for a second player and
 * shows a randomized estimated time. In single player it hides the matchmaking widgets instead.
 * Animator state behaviours only set flags, and Update acts on each flag once: after the fade-in
 * it hides the previous main menu or campaign scene, and after the finish it asks GameManager to
 * hide the load scene four seconds later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;
using System;
using Warzone.Systems;

public class LoadToMatchUIHandler : MonoBehaviour {

    public UnityEngine.UI.Text Txt_LoadingText;
    public CanvasGroup CG_BG;
    public Animator BG_Animator;

    public UnityEngine.UI.Button BtnCancelButton;

    public UnityEngine.UI.Text TxtEstimatedTime;
    public UnityEngine.UI.Text TxtWaitTime;
    public UnityEngine.UI.Text TxtEstimatedTimeValue;

    bool BGFadedIn  = false;
    
    bool MainUISceneHidden = false;

    bool UIFinished = false;
    bool UIHidden   = false;

    /// <summary>
    /// Created only when the NPC fallback is configured; the null checks below rely on that.
    /// </summary>
    Stopwatch WaitTimeStopWatch;

    [SerializeField]
    LocalisationEntry startingMatchLocalisation;

    [SerializeField]
    LocalisationEntry unableToConnectToPhotonLocalisation;

    void Awake() {
    }

    void Start() {

        if (GameManager.IsMultiplayer) {

            float waitBaseTime    = GameManager.Instance.CurrentLoadToMatchConfig.WaitTime;
            float randomRange     = GameManager.Instance.CurrentLoadToMatchConfig.WaitTimeRange;
            float offsetValue     = GameManager.Instance.CurrentLoadToMatchConfig.WaitTimeCenterOffset;
            float displayedValue  = GameManager.Instance.CurrentLoadToMatchConfig.DisplayedWaitTime;

            if(GameManager.Instance.CurrentLoadToMatchConfig.UseMatchWithNPCFallback) {
                WaitTimeStopWatch = new Stopwatch();
                // The timeout is randomized around the base wait time. Reaching it triggers
                // MatchWithNPC, which detaches itself, so the fallback runs at most once.
                WaitTimeStopWatch.Start(GetRandomNumberInRangeOfCenter((int)waitBaseTime, (int) randomRange));
                WaitTimeStopWatch.OnTimeIsUp += MatchWithNPC;
            }

            // Covers a second player who joined before this screen started; otherwise the screen
            // waits for the join event.
            if(GameManager.Instance.PlayerCount == 2) {
                HandlePlayerConnected(2);
            } else {
                GameManager.Instance.OnPlayerJoinedMatch += HandlePlayerConnected;
            }

            TxtEstimatedTimeValue.text = GetRandomedEstimatedTime((int) displayedValue + (int)offsetValue, (int)randomRange);
        }
        else {

            Txt_LoadingText.text = startingMatchLocalisation.localisedString;
            BtnCancelButton.gameObject.SetActive(false);
            TxtEstimatedTime.gameObject.SetActive(false);
            TxtWaitTime.gameObject.SetActive(false);
            TxtEstimatedTimeValue.gameObject.SetActive(false);

        }

        BG_Animator.GetBehaviour<AnimatorEnteredState>().OnStateEntered += HandleUIFadedIn;
        BG_Animator.GetBehaviour<AnimatorFinished>().OnStateEntered += HandleUIFinished;

        GameManager.Instance.OnPhotonConnectStatusChanged += HandleConnectingFailed;
        // Checking the current status right away catches a failure that happened before the
        // subscription.
        HandleConnectingFailed(GameManager.Instance.PhotonConnectStatus);
	}

    void HandleConnectingFailed(PhotonConnectionStatus newStatus){
        if (newStatus == PhotonConnectionStatus.ConnectionFailed){
            // Unsubscribes on the first failure, so the failure text is set once.
            GameManager.Instance.OnPhotonConnectStatusChanged -= HandleConnectingFailed;
            SetLoadingText(unableToConnectToPhotonLocalisation.localisedString);
        }
    }

    string GetRandomedEstimatedTime(int centerVal, int range) {
        return GetRandomNumberInRangeOfCenter(centerVal, range)+"sec";
    }

    int GetRandomNumberInRangeOfCenter(int centerVal, int range) {
        // Integer Random.Range excludes its upper bound, so the result runs from centerVal - range
        // to centerVal + range - 1; for example, center 30 with range 5 gives 25 to 34.
        return UnityEngine.Random.Range(-range, range) + centerVal;
    }

    void MatchWithNPC(){
        WaitTimeStopWatch.OnTimeIsUp -= MatchWithNPC;
        BtnCancelButton.gameObject.SetActive(false);
        GameManager.Instance.MatchWithNPC();
    }

   

    void HandleUIFinished() {
        UIFinished = true;
    }

    void HandleUIFadedIn() {
        BGFadedIn = true;
    }

    void Update() {

        if (GameManager.IsMultiplayer) {
            if(GameManager.Instance.CurrentLoadToMatchConfig.UseMatchWithNPCFallback) {
                WaitTimeStopWatch.UpdateTime();
            }
            if (WaitTimeStopWatch != null) {
                TxtWaitTime.text = ConvertTimeSpanToClock(WaitTimeStopWatch.TimePassedSinceStart);
            }
        }
        // Runs once after the background fade-in; single player has no one to wait for, so it goes
        // straight to the found-player animation.
        if(BGFadedIn && !MainUISceneHidden) {

            // first fade in is over lets hide that Main scene
            HidePreviousScene();
           
            if(GameManager.IsSinglePlayer) {
                BG_Animator.SetBool("FoundPlayer", true);
            }

            MainUISceneHidden = true;
        }

        if(UIFinished && !UIHidden) {
            // Invoke by method name calls GameManager's HideLoadScene after 4 seconds; the
            // UIHidden flag stops it from being scheduled again every frame.
            GameManager.Instance.Invoke("HideLoadScene",4f); 
            UIHidden = true;

        }
	}

    void HidePreviousScene() {

        int sceneCount = SceneManager.sceneCount;
        for (int i = 0; i < sceneCount; i++) {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.name == GameManager.c_sceneMainMenu) {
                GameManager.Instance.HideIntroScene();
            }else if(scene.name == GameManager.c_campaign) {
                GameManager.Instance.HideCampaignScene();
            }
        }
    }

    string ConvertTimeSpanToClock(float pastTime) {

        // Casts to whole seconds before splitting, so 125.7 gives 2 minutes and 5 seconds, shown
        // as "2:05".
        int minutes = (int)pastTime / 60;
        int seconds = (int)pastTime - minutes * 60;

        return minutes + ":" + seconds.ToString("00");
    }

    

	void HandlePlayerConnected(int playerCount) {
		// Stopping the stopwatch and detaching MatchWithNPC keeps the NPC fallback from firing
		// once a real opponent is found.
		if(playerCount == 2) {
            SetLoadingText("Found Player");
            if (WaitTimeStopWatch != null) {
                WaitTimeStopWatch.OnTimeIsUp -= MatchWithNPC;
                WaitTimeStopWatch.Stop();
            }
			BG_Animator.SetBool("FoundPlayer",true);
            BtnCancelButton.gameObject.SetActive(false);
		}
	}

    void SetLoadingText(string newTxt) {
        Txt_LoadingText.text = newTxt;
    }

    public void CancelMatchmaking() {
        // Leaves the match and cleans it up before returning to the main menu.
        GameManager.Instance.LeaveMatch();
        GameManager.Instance.AfterMatchCleanup();

        GameManager.Instance.GoToMainMenu();
    }

    /// <summary>
    /// Removes both GameManager subscriptions so the destroyed screen is not called back; removing
    /// a handler that was never added does nothing.
    /// </summary>
    public void OnDestroy() {
        GameManager.Instance.OnPhotonConnectStatusChanged -= HandleConnectingFailed;
        GameManager.Instance.OnPlayerJoinedMatch -= HandlePlayerConnected;
    }

}
