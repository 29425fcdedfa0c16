/*
 * Drives the in-match overlay views from Level events. The waiting-for-players, reconnect and
 * game-over views switch as the match state changes, and trigger animations play for
 * not-enough-energy, overtime and energy increases. Start subscribes to Level, applies the current
 * state once, sets localized labels and registers messenger receivers for the sync countdown and
 * sync failure; OnDestroy unregisters those two receivers. Game over is delayed until the camera's
 * zoom-out finishes, and then the match-over handler is set up before its object is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Warzone.Systems;

public class OverlayScreenHandler : MonoBehaviour
{
    private const string UNABLE_TO_SYNC_MATCH_TITLE_LOCA_TAG = "UnableToSyncOnMatchStart_title";
    private const string UNABLE_TO_SYNC_MATCH_MSG_LOCA_TAG = "UnableToSyncOnMatchStart_msg";

    public GameObject       DarkBackground;
    public GameObject       GameOverMenu;
    public GameObject       WaitingForPlayerMenu;
    public GameObject       ReconnectView;

    public MatchOverUIHandler   MatchOverHandler;


    public Animator         NotEnoughEnergyAnimator;
    public Animator         OverTimeAnimator;

    public float            OvertimeDisplayTime = 3f;

    [SerializeField]
    Text arenaTF;
    [SerializeField]
    Text okTF;
    [SerializeField]
    Text waitingForPlayerTF;
    [SerializeField]
    Text WaitingForPlayerTimerTF;
    [SerializeField]
    Text overTimeTF;
    [SerializeField]
    Text overTime2TF;
    [SerializeField]
    Text notEnoughTF;
    [SerializeField]
    Text connectionIssueTF;

    void Start()
    {
        Level.Instance.OnNotEnoughEnegry += ShowNotEnoughEnergy;

        Level.Instance.OnGameStateChanged += ActivateGameStateMenu;

        Level.Instance.OnOvertimeBegan += this.OvertimeStarted;
        Level.Instance.OnEnergyIncrease += this.EnergyIncreaseVis;

        ActivateGameStateMenu(Level.Instance.CurrentGameState);
        localise();
        MessengerHub.Instance.RegisterReceiver(this, MessageType.UpdateSyncMatchTime, UpdateMatchSyncTime);
        MessengerHub.Instance.RegisterReceiver(this, MessageType.UnableToSyncMatch, HandleUnableToSyncMatch);
    }

    private void UpdateMatchSyncTime(object[] data)
    {
        // The payload's first element is a boxed float, so it must be unboxed as float before
        // truncating to int, e.g. 7.9 becomes 7. Casting the boxed value straight to int would
        // throw InvalidCastException.
        int time = (int)(float)data[0];
        SetMatchSyncTimer(time);
    }

    private void HandleUnableToSyncMatch(object[] noData)
    {
        string title = StringUtility.GetLocalizedString(UNABLE_TO_SYNC_MATCH_TITLE_LOCA_TAG);
        string msg = StringUtility.GetLocalizedString(UNABLE_TO_SYNC_MATCH_MSG_LOCA_TAG);

        // The message is given a callback that leaves the match.
        IngameUI.Instance.ShowMessage(title, msg, () => { Level.Instance.LeaveMatch(); });
    }

    private void SetMatchSyncTimer(int newTime)
    {

        // The "00" format pads to two digits, so 5 shows as "05".
        WaitingForPlayerTimerTF.text  = newTime.ToString("00");
    }

    private void localise()
    {
        okTF.text = StringUtility.GetLocalizedString("ingame_ok");

        string phaseText = StringUtility.GetLocalizedString("ingame_waitingForPlayer");

        // Campaign and replay matches have no opponent to wait for, so the localized "Loading"
        // label is used instead.
        if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Campaign || Level.Instance.MatchIsReplay)
        {
            phaseText = StringUtility.GetLocalizedString("Loading");
        }

        waitingForPlayerTF.text = phaseText;
        overTimeTF.text = StringUtility.GetLocalizedString("ingame_overTime");
        overTime2TF.text = StringUtility.GetLocalizedString("ingame_nextPointWins");
        notEnoughTF.text = StringUtility.GetLocalizedString("ingame_notEnoughEnergy");
        connectionIssueTF.text = StringUtility.GetLocalizedString("ingame_connectionIssue");
    }

    public void ShowNotEnoughEnergy()
    {
        NotEnoughEnergyAnimator.SetTrigger("Show");
    }

    private void ActivateGameStateMenu(MatchState newState)
    {
        // Every view is hidden first, so only the view for the new state ends up active. States
        // with no case leave them all hidden.
        WaitingForPlayerMenu.SetActive(false);
        GameOverMenu.SetActive(false);
        DarkBackground.SetActive(false);
        ReconnectView.SetActive(false);

        switch (newState)
        {
            case MatchState.WaitingForPlayers:

                // The countdown starts from the configured maximum sync time, truncated to an int.
                // Later UpdateSyncMatchTime messages count it down.
                int matchMaxSyncTime = (int) GlobalAppData.instance.globalVariableDictionary.GetMaxMatchSyncTime();
                WaitingForPlayerTimerTF.text = matchMaxSyncTime.ToString("00");

                WaitingForPlayerMenu.SetActive(true);
                DarkBackground.SetActive(true);
                break;
            case MatchState.Reconnect:
                ReconnectView.SetActive(true);
                break;
            case MatchState.Over:
                // The game-over UI waits for the camera's zoom-out; ShowGameOverUI removes this
                // subscription when it runs.
                InGameCameraController.Instance.OnZoomOutAnimationFinished += ShowGameOverUI;
                break;
        }
    }

    private void ShowGameOverUI()
    {
        InGameCameraController.Instance.OnZoomOutAnimationFinished -= ShowGameOverUI;

        GameOverMenu.SetActive(true);
        // Setup fills the panel before its object is activated.
        MatchOverHandler.Setup();
        MatchOverHandler.gameObject.SetActive(true);
        DarkBackground.SetActive(true);
    }

	private void OvertimeStarted()
	{
		OverTimeAnimator.SetTrigger ("overtime");
	}

	private void EnergyIncreaseVis()
	{
		OverTimeAnimator.SetTrigger ("energy");
	}

    private void OnDestroy()
    {
        MessengerHub.Instance.Unregister(
            this,
            MessageType.UnableToSyncMatch,
            this.HandleUnableToSyncMatch
        );

        MessengerHub.Instance.Unregister(
            this, 
            MessageType.UpdateSyncMatchTime,
            UpdateMatchSyncTime
        );
    }
}
