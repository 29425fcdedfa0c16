/*
 * Fills one replay-list entry from a ReplayInfo. It shows the time since the match, the game mode
 * (prefixed by the challenge name for challenges), and, for both player slots, name, clan, emblem,
 * battle points, result, trophies or challenge progress, and played cards. Setup must run first:
 * it stores the ReplayInfo and id that the replay and share buttons use later, and it subscribes
 * to clan data updates, which OnDestroy removes again. Both buttons compare the replay's recorded
 * game version with the current one and show a popup instead of acting when they differ. Missing
 * required data destroys the entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReplayLogEntryUIHandler : MonoBehaviour
{
    private const string LOCA_TAG_NO_CLAN = "ingame_noClan";
    private const string LOCA_TAG_OLD_VERSION_POPUP_HEADER = "ui_old_replay_version_error_header";
    private const string LOCA_TAG_OLD_VERSION_POPUP_BODY = "ui_old_replay_version_body";

    /// <summary>
    /// The time-played text is a format string that receives days, hours and minutes as its three
    /// arguments.
    /// </summary>
    public const string TIME_PLAYED_LOCA_ID = "ui_replay_time_played";
    public const string REPLAY_LOCA_ID = "ui_replay_replay";
    public const string SHARE_LOCA_ID = "ui_replay_share";
    public const string WINNER_LOCA_ID = "ingame_winner";

    /// <summary>
    /// Looked up by PlayerSlot in SetupForPlayer. A slot with no entry is logged and its UI is left
    /// unfilled.
    /// </summary>
    public List<PlayerInfoUIElements> PlayerUIElements;
    /// <summary>
    /// Shared by the whole entry and set only by Player1. It is hidden for challenges and shown for
    /// ladder, friendly and campaign matches.
    /// </summary>
    public GameObject EarnedTrophiesGroup;
    public Text TxtEarnedTrophies;

    public Text TxtReplayButtonName;
    public Text TxtShareButtonName;

    public Text TxtDatePlayed;
    public Text TxtGameMode;

    public Button BtnShareButton;

    /// <summary>
    /// Stored by Setup for the replay and share button handlers.
    /// </summary>
    private int ReplayId;
    private ReplayInfo CurrentReplayInfo;
    /// <summary>
    /// Starts with an empty handler, so it can be raised without a null check. It carries the
    /// entry's ReplayId once the version check passes.
    /// </summary>
    public event Action<int> OnReplaySelected = (int replayId) => { };

    /// <summary>
    /// Serializable so the inspector can assign it. It sets only the icon, taken from
    /// GlobalAppData.GetUnitIcon by ImageId.
    /// </summary>
    [Serializable]
    public class SimpleCard
    {
        public Image ImgIcon;
   
        public SimpleCard() { }

        public virtual void Setup(CardConfig config)
        {
            ImgIcon.sprite = GlobalAppData.instance.GetUnitIcon(config.ImageId);
        }
    }

    /// <summary>
    /// Adds level text and rarity colors to the icon. For example, level 7 shows "LVL 7".
    /// </summary>
    [Serializable]
    public class CardEntry : SimpleCard
    {
        public Text TxtCardLevel;
        public CardColorSetter CardColorSetter;

        public CardEntry() { }

        public override void Setup(CardConfig config)
        {
            base.Setup(config);

            TxtCardLevel.text = "LVL " + config.Level;
            CardColorSetter.SetColorsForRarity(config.Rarity);
        }
    }

    public void Setup(ReplayInfo replayInfo, int replayId)
    {
        ReplayId = replayId;
        CurrentReplayInfo = replayInfo;

        if (replayInfo == null)
        {
            SendErrorAndDestroySelf("ReplayInfo is null!");
            return;
        }

        // Sets the share button's initial state. Later clan data changes refresh it through
        // HandleClanDataUpdated until OnDestroy unsubscribes.
        UpdateShareReplayBtnInteractState();
        GlobalAppData.OnClanDataUpdated += HandleClanDataUpdated;

        // Uses local time minus DatePlayed. Hours and Minutes are remainders, not totals: a match
        // 1 day, 3 hours and 20 minutes ago passes 1, 3 and 20.
        var now = DateTime.Now;

        var timePassedSincePlay = now.Subtract(replayInfo.DatePlayed);

        var datePlayedString = StringUtility.GetLocalizedString(TIME_PLAYED_LOCA_ID);
        datePlayedString = string.Format(datePlayedString, timePassedSincePlay.Days, timePassedSincePlay.Hours, timePassedSincePlay.Minutes);
        TxtDatePlayed.text = datePlayedString;

        TxtReplayButtonName.text = StringUtility.GetLocalizedString(REPLAY_LOCA_ID);
        TxtShareButtonName.text = StringUtility.GetLocalizedString(SHARE_LOCA_ID);

        // For challenges the localized challenge name is upper-cased and joined with " | ", so a
        // name "Spring" gives "SPRING | " followed by the mode text. An unknown challenge id is
        // logged and only the mode text is shown.
        var playedGameModeString = string.Empty;
        if (replayInfo.PlayedMatchType == ReplayInfo.MatchType.Challenge)
        {
            if (GlobalAppData.instance == null)
            {
                SendErrorAndDestroySelf("GlobalAppData-Instance is null!");
                return;
            }
            if (GlobalAppData.instance.challengeEventDataDictionary == null)
            {
                SendErrorAndDestroySelf("GlobalAppData-Instance->ChallengeEventData is null!");
                return;
            }

            if (GlobalAppData.instance.challengeEventDataDictionary.ContainsKey(replayInfo.PlayedChallengeId))
            {
                var chalData = GlobalAppData.instance.challengeEventDataDictionary[replayInfo.PlayedChallengeId];

                var localizedName = StringUtility.GetLocalizedString(chalData.name).ToUpper();

                playedGameModeString = localizedName + " | ";
            }
            else
            {
                Debug.LogError("ReplayLogEntryUIHandler: Unable to find challenge for id: " + replayInfo.PlayedChallengeId);
            }
        }
        var gameModeString = GlobalAppData.instance.GetLocalizedTextForGameMode(replayInfo.PlayedMode);

        var finalGameModeString = playedGameModeString + gameModeString;

        TxtGameMode.text = finalGameModeString;

        // Player1 is the local player and Player2 the enemy. Any result other than these two
        // victories leaves both as Loser, unless the points check below turns both into Draw.
        var resultPlayer1 = (replayInfo.Result == ReplayInfo.ReplayMatchResult.VictoryLocalPlayer) ? ResultType.Winner : ResultType.Loser;
        var resultPlayer2 = (replayInfo.Result == ReplayInfo.ReplayMatchResult.VictoryEnemyPlayer) ? ResultType.Winner : ResultType.Loser;

        if (replayInfo.BattlePoints == null)
        {
            SendErrorAndDestroySelf("BattlePoints-List is null!");
            return;
        }

        // Equal battle points override Result, so points 2 and 2 make both players Draw. Indexes 0
        // and 1 require at least two entries.
        if (replayInfo.BattlePoints[0] == replayInfo.BattlePoints[1])
        {
            resultPlayer1 = ResultType.Draw;
            resultPlayer2 = ResultType.Draw;
        }

        SetupForPlayer(PlayerSlot.Player1, replayInfo, resultPlayer1, replayInfo.BattlePoints[0]);
        SetupForPlayer(PlayerSlot.Player2, replayInfo, resultPlayer2, replayInfo.BattlePoints[1]);
    }

    /// <summary>
    /// Unity destroys the object at the end of the frame, so Setup returns right after each call to
    /// stop filling more UI.
    /// </summary>
    private void SendErrorAndDestroySelf(string reason)
    {
        Destroy(gameObject);
    }

    private void HandleClanDataUpdated()
    {
        UpdateShareReplayBtnInteractState();
    }

    /// <summary>
    /// Sharing is allowed only while ClanData.Current exists. HandleShareReplay checks this again
    /// when the button is clicked.
    /// </summary>
    private void UpdateShareReplayBtnInteractState()
    {
        var sharingIsPossible = ClanData.Current != null;
        BtnShareButton.interactable = sharingIsPossible;
    }

    /// <summary>
    /// Finds this slot's UI group and replay player info. If either is missing, it logs and
    /// returns, leaving that slot's UI unchanged.
    /// </summary>
    private void SetupForPlayer(PlayerSlot slot, ReplayInfo replayInfo, ResultType resultForPlayer, int battlePoints)
    {
        PlayerInfoUIElements playerUIElementsForPlayer = new PlayerInfoUIElements();
        var resultOfUIElementSearch = GetElementWithPlayerSlot(PlayerUIElements, slot);
        if (resultOfUIElementSearch.FoundResult == false)
        {
            Debug.LogError("ReplayLogEntryUIHandler: Unable to find PlayerInfoUIElements for slot: " + slot);
            return;
        }
        playerUIElementsForPlayer = resultOfUIElementSearch.ResultElement;

        ReplayInfo.PlayerInfo playerReplayInfo = null;
        var resultOfReplayInfoSearch = GetElementWithPlayerSlot(replayInfo.PlayerInfos, slot);
        if (resultOfReplayInfoSearch.FoundResult == false)
        {
            Debug.LogError("ReplayLogEntryUIHandler: Unable to find Replay.PlayerInfo for slot: " + slot);
            return;
        }
        playerReplayInfo = resultOfReplayInfoSearch.ResultElement;

        playerUIElementsForPlayer.TxtBattlePoints.text = battlePoints.ToString();

        playerUIElementsForPlayer.TxtName.text = playerReplayInfo.Name;

        playerUIElementsForPlayer.TxtClanName.text = GetClanNameFromPlayerInfo(playerReplayInfo);

        // int.TryParse sets 0 on failure, so a missing or non-numeric id still loads emblem 0.
        // Only a parsed negative number skips the sprite.
        var clanEmblemId = 0;
        int.TryParse(playerReplayInfo.ClanEmblemId, out clanEmblemId);

        if (clanEmblemId >= 0)
        {
            playerUIElementsForPlayer.ImgClanEmblem.sprite = ClanData.GetClanEmblem(clanEmblemId);
        }

        // Only the winner gets text and the winner background. Loser and Draw show empty text with
        // the background hidden.
        var winnerString = GetWinnerStringFoResult(resultForPlayer);
        playerUIElementsForPlayer.TxtWinResult.text = winnerString;
        playerUIElementsForPlayer.IsWinnerBG.SetActive(resultForPlayer == ResultType.Winner);

        // Both groups are hidden first, so each match type below turns on at most one of them.
        playerUIElementsForPlayer.MedalElementsGroup.SetActive(false);
        playerUIElementsForPlayer.ChallengeElementsGroup.SetActive(false);

        switch (replayInfo.PlayedMatchType)
        {
            case ReplayInfo.MatchType.Challenge:
                // Only Player1 shows challenge progress. Player2 keeps both groups hidden. For
                // example, 5 wins with maxWins 12 shows "5/12".
                if(slot != PlayerSlot.Player1)
                {
                    break;
                }
    
                EarnedTrophiesGroup.SetActive(false);

                if (GlobalAppData.instance.challengeEventDataDictionary.ContainsKey(replayInfo.PlayedChallengeId))
                {
                    var chalData = GlobalAppData.instance.challengeEventDataDictionary[replayInfo.PlayedChallengeId];

                    playerUIElementsForPlayer.ChallengeElementsGroup.SetActive(true);

                    playerUIElementsForPlayer.TxtChallengeWinLossRatio.text = playerReplayInfo.ChallengeWins + "/" + chalData.maxWins;

                    playerUIElementsForPlayer.ChallengeLossesDisplayHandler.SetLossesAmount(playerReplayInfo.ChallengeLosses);
                }
                else
                {
                    Debug.LogError("ReplayLogEntryUIHandler: Unable to find challenge for id: " + replayInfo.PlayedChallengeId);
                }

                break;

            case ReplayInfo.MatchType.Ladder:
            case ReplayInfo.MatchType.FriendlyBattle:
            case ReplayInfo.MatchType.Campaign:
                if (slot == PlayerSlot.Player1)
                {
                    // The three format sections handle positive, negative and zero values: 25
                    // gives "+25", -10 gives "-10" and 0 gives "0".
                    TxtEarnedTrophies.text = playerReplayInfo.TrophyChange.ToString("+#;-#;0");
                    EarnedTrophiesGroup.SetActive(true);
                }

                playerUIElementsForPlayer.TxtTrophies.text = playerReplayInfo.Trophies.ToString();
                playerUIElementsForPlayer.MedalElementsGroup.SetActive(true);

                break;

            default:
                break;
        }

        // The commander card gets only an image id, so level and rarity stay 0. The hero unit id
        // is looked up through commanderDataDictionary by the same general id.
        playerUIElementsForPlayer.CommanderCard.Setup(new CardConfig(playerReplayInfo.PlayedHand.generalID));
        var heroUnitId = GlobalAppData.instance.commanderDataDictionary[playerReplayInfo.PlayedHand.generalID].heroUnitInstanceID;
        playerUIElementsForPlayer.HeroUnitCard.Setup(new CardConfig(heroUnitId));
        SetupCard(playerUIElementsForPlayer.SpecialUnitCard, playerReplayInfo, playerReplayInfo.PlayedHand.specialUnitID);

        // Deck cards pair with unitIDs by position, so unitIDs needs at least as many entries as
        // PlayerDeck has cards.
        playerUIElementsForPlayer.PlayerDeck.For((card, index) =>
        {
            var deckUnitId = playerReplayInfo.PlayedHand.unitIDs[index];
            SetupCard(card, playerReplayInfo, deckUnitId);
        });
    }

    /// <summary>
    /// A null or empty clan name falls back to the localized no-clan text.
    /// </summary>
    private static string GetClanNameFromPlayerInfo(ReplayInfo.PlayerInfo playerReplayInfo)
    {
        if (string.IsNullOrEmpty(playerReplayInfo.ClanName))
        {
            return StringUtility.GetLocalizedString(LOCA_TAG_NO_CLAN);
        }
        else
        {
            return playerReplayInfo.ClanName;
        }
    }

    /// <summary>
    /// As a struct, the element returned by GetElementWithPlayerSlot is a copy. Its fields still
    /// reference scene objects, so writes through them change the shown UI.
    /// </summary>
    [Serializable]
    public struct PlayerInfoUIElements : IHasPlayerSlot
    {
        public PlayerSlot PlayerSlot;

        public Text TxtName;
        public Text TxtClanName;
        public Image ImgClanEmblem;

        public GameObject MedalElementsGroup;
        public Text TxtTrophies;

        public GameObject ChallengeElementsGroup;
        public Text TxtChallengeWinLossRatio;

        public Text TxtWinResult;
        public Text TxtBattlePoints;

        public SimpleCard CommanderCard;
        public SimpleCard HeroUnitCard;
        public GameObject IsWinnerBG;

        public CardEntry SpecialUnitCard;
        public List<CardEntry> PlayerDeck;
        public ChallengeLossesDisplayHandler ChallengeLossesDisplayHandler;

        /// <summary>
        /// Implements IHasPlayerSlot for the generic slot lookup.
        /// </summary>
        public PlayerSlot Slot { get { return PlayerSlot; } }
    }

    /// <summary>
    /// A card id missing from CardInfos leaves the card unchanged. Otherwise rarity and skin come
    /// from unitsDictionary via the entry's uniqueID, and the skin becomes the image id.
    /// </summary>
    private static void SetupCard(CardEntry card, ReplayInfo.PlayerInfo playerReplayInfo, string cardId)
    {
        if(!playerReplayInfo.CardInfos.ContainsKey(cardId))
        {
            return;
        }

        var cardEntry = playerReplayInfo.CardInfos[cardId];
        var unitData = GlobalAppData.instance.unitsDictionary[cardEntry.uniqueID];
        var cardRarity = unitData.rarity;
        var cardSkin = unitData.GetSkinForIndex(cardEntry.skinIndex);

        card.Setup(new CardConfig(cardSkin, cardEntry.level, cardRarity));
    }

    /// <summary>
    /// Level and rarity default to 0 when only an image id is given.
    /// </summary>
    public struct CardConfig
    {
        public string ImageId;
        public int Level;
        public int Rarity;

        public CardConfig(string imageId, int level = 0, int rarity = 0)
        {
            ImageId = imageId;
            Level = level;
            Rarity = rarity;
        }
    }

    private enum ResultType
    {
        None,
        Winner,
        Loser,
        Draw
    }

    private string GetWinnerStringFoResult(ResultType resultForPlayer)
    {
        switch(resultForPlayer)
        {
            case ResultType.Winner:
                return StringUtility.GetLocalizedString(WINNER_LOCA_ID);
                
            case ResultType.None:
            case ResultType.Loser:
            case ResultType.Draw:
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Reports not-found through FoundResult rather than null, so value types like
    /// PlayerInfoUIElements work too.
    /// </summary>
    public struct GetElementWithPlayerSlotResult<T>
    {
        public bool FoundResult;
        public T ResultElement;
    }
    
    /// <summary>
    /// Scans in list order and returns the first match, so a duplicate slot is ignored. An empty
    /// list gives FoundResult false and a default ResultElement.
    /// </summary>
    public GetElementWithPlayerSlotResult<T> GetElementWithPlayerSlot<T>(List<T> elements, PlayerSlot targetSlot) where T : IHasPlayerSlot
    {
        GetElementWithPlayerSlotResult<T> result = new GetElementWithPlayerSlotResult<T>
        { FoundResult = false };
                
        foreach(var element in elements)
        {
            if(element.Slot == targetSlot)
            {
                result = new GetElementWithPlayerSlotResult<T>
                { FoundResult = true, ResultElement = element};
                break;
            }
        }

        return result;
    }

    public void HandleReplayButtonClicked()
    {
        // ThrowOnReplaySelected raises the event with the ReplayId field.
        CheckVersionBeforeAction(ThrowOnReplaySelected, LOCA_TAG_OLD_VERSION_POPUP_HEADER, LOCA_TAG_OLD_VERSION_POPUP_BODY, ReplayId);
    }

    /// <summary>
    /// Uses exact string equality. A null recorded version counts as a mismatch, and on any
    /// mismatch only the popup is shown and the followup never runs.
    /// </summary>
    private void CheckVersionBeforeAction(Action<object> followupAction, string headerLocaId, string bodyLocaId, object followupActionParameter = null)
    {
        var currentGameVersionString = GameVersion.GetGameVersionString();
        if (CurrentReplayInfo.VersionPlayedOn == null || CurrentReplayInfo.VersionPlayedOn != currentGameVersionString)
        {
            ShowOldVersionPopup(headerLocaId, bodyLocaId);
        }
        else
        {
            followupAction(followupActionParameter);
        }
    }

    private void ShowOldVersionPopup(string headerLocaId, string bodyLocaId)
    {
        var headerText = StringUtility.GetLocalizedString(headerLocaId);
        var bodyText = StringUtility.GetLocalizedString(bodyLocaId);
        // The popup is queued through the shared popup manager.
        var oldVersionPopupData = new PopupData { headerText = headerText, bodyText = bodyText };
        GlobalAppData.instance.popupManagerInstance.AddPopup(oldVersionPopupData);
    }

    private void ThrowOnReplaySelected(object replayIdAsObject)
    {
        OnReplaySelected(ReplayId);
    }

    public void OnShareReplay()
    {
        // No parameter is passed, so HandleShareReplay receives null.
        CheckVersionBeforeAction(HandleShareReplay, LOCA_TAG_OLD_VERSION_POPUP_HEADER, LOCA_TAG_OLD_VERSION_POPUP_BODY);
    }

    private void HandleShareReplay(object emptyParameter)
    {
        // The clan is checked again at click time, since it may have changed since the button
        // state was last set.
        if(ClanData.Current == null)
        {
            return;
        }

        // The popup is filled with this entry's replay before it is activated.
        UIManager.instance.ShareReplayPopup.Setup(CurrentReplayInfo);
        UIManager.instance.ShareReplayPopup.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        // The event is static, so without this it would keep calling into the destroyed entry.
        GlobalAppData.OnClanDataUpdated -= HandleClanDataUpdated;
    }
}
