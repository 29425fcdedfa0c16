/*
 * News entry for a clan friendly-battle request, drawn according to the request's status.
 * Initialise clears the cached data and lets the base class store the message. SharedSetup then
 * shows the object group mapped to the current status and sets the header and body, and a
 * per-status method fills in names, map, buttons or results. The accept button asks the backend to
 * join and starts the battle. The cancel button leaves any current friendly battle and asks the
 * backend to cancel, and the replay button loads the replay stored under the request's uniqueId.
 * Labels come in lists, so one value can be written to several Text fields at once.
 */
using GameSparks.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Warzone.Helper;

public class FriendlyBattleRequestNewsEntry : NewsEntryHandler
{
  private const string LOCA_TAG_FRIENDLYBATTLE = "ui_frbat_friendyBattle";
  private const string LOCA_TAG_CHALLENGER = "ui_frbat_challenger";
  private const string LOCA_TAG_MAP = "ui_frbat_selectedMap";
  private const string LOCA_TAG_ACCEPT_CHALLENGE = "ui_frbat_acceptChallenge";
  private const string LOCA_TAG_WINNER = "ui_winner";
  private const string LOCA_TAG_LOSER = "ui_loser";
  private const string LOCA_TAG_DRAW = "ui_draw";
  private const string LOCA_TAG_CANCEL_REQUEST = "ui_cancel";
  private const string LOCA_TAG_REQUEST_CANCELLED = "ui_frbat_request_cancelled";
  private const string LOCA_TAG_CANCELLED = "ui_cancelled";
  private const string LOCA_TAG_WATCH_REPLAY = "WatchButton";
  private ClanNewsFriendlyBattleRequest _dataInternal;
  /// <summary>
  /// SharedSetup indexes this list by the status cast to int. The order of these four keys
  /// therefore has to follow the numeric values of FriendBattleStatus, and a status value of four
  /// or more would fall outside the list.
  /// </summary>
  private readonly List<string> LOCA_TAGS_INFO_PER_STATE = new List<string>() { "ui_frbat_waiting", "ui_frbat_inprogress", "ui_frbat_finished", "ui_frbat_request_cancelled" };
  /// <summary>
  /// These status-to-group pairs are set in the inspector. ActivateGroupForSpecificState turns on
  /// each group whose status equals the current one and turns off every other group.
  /// </summary>
  public List<FriendlyBattleRequestNewsEntry.FriendlyBattleStatusToObjectGroupMapping> VisibleGroupPerActivation;
  public List<Text> TxtsChallengerLabel;
  public List<Text> TxtsSelectedMapLabel;
  public List<Text> TxtsChallengerNames;
  public List<Text> TxtsSelectedMapNames;
  public Button BtnAcceptChallenge;
  public Button BtnCancelChallenge;
  public Text TxtAcceptChallenge;
  public Text TxtCancelChallenge;
  public Text TxtOpposerName;
  public Text TxtWinner;
  public Text TxtLoser;
  public Text TxtWinnerName;
  public Text TxtLoserName;
  public Text TxtWinnerBPPoints;
  public Text TxtLoserBPPoints;
  public Text TxtDraw;
  public Text TxtCancelled;

  public ClanNewsFriendlyBattleRequest FriendlyBattleReqData
  {
    get
    {
      if (this._dataInternal == null)
        this._dataInternal = this.TitledMessage as ClanNewsFriendlyBattleRequest;
      return this._dataInternal;
    }
  }

  public override bool Initialise(ITitledMessage news)
  {
    // The cache is cleared before base.Initialise, so FriendlyBattleReqData casts the newly stored
    // message.
    this._dataInternal = (ClanNewsFriendlyBattleRequest) null;
    base.Initialise(news);
    this.SharedSetup();
    // A status outside these four cases gets only the shared setup.
    switch (this.FriendlyBattleReqData.friendlyBattleStatus)
    {
      case FriendBattleStatus.WaitingForPlayer:
        this.SetupForWaitingForPlayer();
        break;
      case FriendBattleStatus.CurrentlyPlaying:
        this.SetupForCurrentlyBatteling();
        break;
      case FriendBattleStatus.Finished:
        this.SetupForBattleFinished();
        break;
      case FriendBattleStatus.Cancelled:
        this.SetupForCancelled();
        break;
    }
    return true;
  }

  private void SharedSetup()
  {
    this.ActivateGroupForSpecificState(this.FriendlyBattleReqData.friendlyBattleStatus);
    this.headerTF.text = StringUtility.GetLocalizedString("ui_frbat_friendyBattle");
    int friendlyBattleStatus = (int) this.FriendlyBattleReqData.friendlyBattleStatus;
    string localizedString = StringUtility.GetLocalizedString(this.LOCA_TAGS_INFO_PER_STATE[friendlyBattleStatus]);
    this.bodyTF.text = localizedString;
  }

  private void SetupForWaitingForPlayer()
  {
    this.SetTextGroupToLocalizedString(this.TxtsChallengerLabel, "ui_frbat_challenger");
    this.SetTextGroupToValue(this.TxtsChallengerNames, this.FriendlyBattleReqData.ownerName);
    this.SetTextGroupToLocalizedString(this.TxtsSelectedMapLabel, "ui_frbat_selectedMap");
    string locaTagForSelectedMap = this.GetLocaTagForSelectedMap();
    this.SetTextGroupToLocalizedString(this.TxtsSelectedMapNames, locaTagForSelectedMap);
    this.TxtAcceptChallenge.text = StringUtility.GetLocalizedString("ui_frbat_acceptChallenge");
    this.TxtCancelChallenge.text = StringUtility.GetLocalizedString("ui_cancel");
    // The request's owner, compared by username, sees only the cancel button. Everyone else sees
    // only the accept button.
    bool flag = this.FriendlyBattleReqData.ownerName == GlobalAppData.instance.playerProfile.username;
    bool active = !flag;
    this.BtnCancelChallenge.gameObject.SetActive(flag);
    this.BtnAcceptChallenge.gameObject.SetActive(active);
  }

  private void SetupForCurrentlyBatteling()
  {
    this.SetTextGroupToLocalizedString(this.TxtsChallengerLabel, "ui_frbat_challenger");
    this.SetTextGroupToValue(this.TxtsChallengerNames, this.FriendlyBattleReqData.ownerName);
    this.TxtOpposerName.text = this.FriendlyBattleReqData.otherPlayerName;
  }

  private void SetupForBattleFinished()
  {
    this.TxtWinner.text = StringUtility.GetLocalizedString("ui_winner");
    this.TxtLoser.text = StringUtility.GetLocalizedString("ui_loser");
    this.TxtDraw.text = StringUtility.GetLocalizedString("ui_draw");
    // These placeholders are overwritten on every branch below.
    int num1 = -1;
    int num2 = -1;
    string str1 = "!unhandled!";
    string str2 = "!unhandled!";
    // result[0] counts for the owner and result[1] for the other player. With {3,1} the owner is
    // the winner with 3 points. With {1,3} the other player wins with 3. With {2,2} the winner and
    // loser labels are hidden, and the owner fills the first slot.
    if (this.FriendlyBattleReqData.result[0] > this.FriendlyBattleReqData.result[1])
    {
      num1 = this.FriendlyBattleReqData.result[0];
      num2 = this.FriendlyBattleReqData.result[1];
      str1 = this.FriendlyBattleReqData.ownerName;
      str2 = this.FriendlyBattleReqData.otherPlayerName;
      this.TxtDraw.gameObject.SetActive(false);
    }
    else if (this.FriendlyBattleReqData.result[0] < this.FriendlyBattleReqData.result[1])
    {
      num1 = this.FriendlyBattleReqData.result[1];
      num2 = this.FriendlyBattleReqData.result[0];
      str1 = this.FriendlyBattleReqData.otherPlayerName;
      str2 = this.FriendlyBattleReqData.ownerName;
      this.TxtDraw.gameObject.SetActive(false);
    }
    else
    {
      num1 = this.FriendlyBattleReqData.result[0];
      num2 = this.FriendlyBattleReqData.result[1];
      str1 = this.FriendlyBattleReqData.ownerName;
      str2 = this.FriendlyBattleReqData.otherPlayerName;
      this.TxtWinner.gameObject.SetActive(false);
      this.TxtLoser.gameObject.SetActive(false);
    }
    this.TxtWinnerName.text = str1;
    this.TxtLoserName.text = str2;
    this.TxtWinnerBPPoints.text = num1.ToString();
    this.TxtLoserBPPoints.text = num2.ToString();
  }

  private void SetupForCancelled()
  {
    this.SetTextGroupToLocalizedString(this.TxtsChallengerLabel, "ui_frbat_challenger");
    this.SetTextGroupToValue(this.TxtsChallengerNames, this.FriendlyBattleReqData.ownerName);
    this.SetTextGroupToLocalizedString(this.TxtsSelectedMapLabel, "ui_frbat_selectedMap");
    string locaTagForSelectedMap = this.GetLocaTagForSelectedMap();
    this.SetTextGroupToLocalizedString(this.TxtsSelectedMapNames, locaTagForSelectedMap);
    this.TxtCancelled.text = StringUtility.GetLocalizedString("ui_cancelled");
  }

  public void OnAcceptChallengeBtnClicked()
  {
    // Only one friendly battle can run at a time. If the current match is already a friendly
    // battle, an error popup replaces the backend request.
    if (GameManager.Instance.CurrentMatchConfig != null && GameManager.Instance.CurrentMatchConfig.IsFriendlyBattle)
    {
      Debug.LogWarning((object) "Cannot join multiple friendly battles");
      this.ShowFriendlyBattleError();
    }
    else
      BackendManager.Instance.ClanAcceptFriendlyBattle(this.FriendlyBattleReqData.uniqueId, (Action<string, GameMode>) ((battleId, mode) =>
      {
        GameManager.Instance.StartFriendlyBattle(battleId, mode, false);
      }), (Action) (() =>
      {
        this.HandleAcceptChallengeError();
      }));
  }

  private void ShowFriendlyBattleError()
  {
    PopupData popupData = new PopupData()
    {
      bCancel = false,
      headerText = StringUtility.GetLocalizedString("unableToJoinFriendlyBattleHeader"),
      bodyText = StringUtility.GetLocalizedString("unableToJoinFriendlyBattleBody"),
      callback = (Action<bool>) null
    };
    if (!((UnityEngine.Object) GlobalAppData.instance != (UnityEngine.Object) null))
      return;
    GlobalAppData.instance.ShowPopup(popupData);
  }

  public void OnCancelChallengeBtnClicked()
  {
    string id = this.FriendlyBattleReqData.uniqueId;
    // When a friendly battle config exists, its BattleId is used instead of uniqueId, and the
    // local match is left and cleaned up before the backend cancel. Cancelled is set between
    // LeaveMatch and AfterMatchCleanup.
    if (GameManager.Instance.CurrentFriendlyBattleConfig != null)
    {
      id = GameManager.Instance.CurrentFriendlyBattleConfig.BattleId;
      GameManager.Instance.LeaveMatch();
      GameManager.Instance.CurrentFriendlyBattleConfig.Cancelled = true;
      GameManager.Instance.AfterMatchCleanup();
    }
    else
      Debug.LogWarning((object) "FriendlyBattleRequestNewsEntry: CurrentFriendlyBattleConfig was null, using uniqueId from FriendlyBattleReqData");
    // Both backend callbacks are empty, so nothing here reacts to whether the cancel succeeded.
    BackendManager.Instance.ClanCancelFriendlyBattleRquest(id, (Action<bool>) (wasSuccess => { }), (Action) (() => { }));
  }

  private void HandleAcceptChallengeError()
  {
    Debug.LogError((object) "FriendlyBattleRequestNewsEntry: There was an error when accepting friendly battle challenge.");
  }

  public void OnShowReplayClicked()
  {
    // The replay is looked up under the request's uniqueId.
    BackendManager.Instance.GetReplayWithId(this.FriendlyBattleReqData.uniqueId, (Action<ReplayInfo>) (replayInfo =>
    {
      GameManager.Instance.StartReplay(replayInfo);
    }), (Action) (() =>
    {
      Debug.LogError((object) ("There was an error when loading replay for friendly battle with id: " + this.FriendlyBattleReqData.uniqueId));
    }));
  }

  private void ActivateGroupForSpecificState(FriendBattleStatus state)
  {
    this.VisibleGroupPerActivation.ForEach((Action<FriendlyBattleRequestNewsEntry.FriendlyBattleStatusToObjectGroupMapping>) (x =>
    {
      bool active = x.Status == state;
      x.Group.SetActive(active);
    }));
  }

  /// <summary>
  /// The struct is serializable so these pairs can be edited in the inspector list above.
  /// </summary>
  [Serializable]
  public struct FriendlyBattleStatusToObjectGroupMapping
  {
    public FriendBattleStatus Status;
    public GameObject Group;
  }

  private void SetTextGroupToLocalizedString(List<Text> txtGroup, string locaTag)
  {
    string localizedString = StringUtility.GetLocalizedString(locaTag);
    this.SetTextGroupToValue(txtGroup, localizedString);
  }

  private void SetTextGroupToValue(List<Text> txtGroup, string value)
  {
    // The same value is written to every Text in the list. An empty list changes nothing.
    txtGroup.ForEach((Action<Text>) (x => x.text = value));
  }

  private string GetLocaTagForSelectedMap()
  {
    // The selectedMap string is parsed into a GameMode value, which is then turned into that
    // mode's localization key.
    GameMode gameMode = EnumHelper.ParseValue<GameMode>(this.FriendlyBattleReqData.selectedMap);
    return GlobalAppData.instance.GetLocaTagForGameMode(gameMode);
  }
}
