/*
 * Fills the end-of-match panel from the game manager's last match result and current match config:
 * the header, each side's name and result label, the winner highlight, the battle-point animation,
 * clan info, win streaks, trophy change and the lucky box reward. Setup is the entry point and
 * reads GameManager and Level state, so it must run after the match result exists. The two player
 * containers are looked up once from the serialized list and then cached. If the trophy change is
 * not yet calculated, Setup subscribes ShowTrophyChange to the manager's event; that handler
 * unsubscribes itself, and OnDestroy also removes it and stops the pending fanfare coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class MatchOverUIHandler : MonoBehaviour
{
    [SerializeField]
    private Text clanXPAmountTF;
    [SerializeField]
    private GameObject clanXPDisplay;

    public AudioSource VictoryFanfareSFX;

    public List<PlayerUIElementsContainer> PlayerUIElements;

    public LuckyBoxUIElementsContainer LuckyBoxUIElements;
    

    public Text GameOverHeaderTF;
    public Text TxtEarnedMedals;
    public GameObject GrpEarnedTrophies;

    public Text TxtBoxSCBonus;

    /// <summary>
    /// Cached lookups for the two lazy properties below; they stay null until first accessed.
    /// </summary>
    private PlayerUIElementsContainer _localPlayerUIElementsContainer = null;
    private PlayerUIElementsContainer _otherPlayerUIElementsContainer = null;

    /// <summary>
    /// Find returns the first container whose RepresentedPlayer matches, or null. If no entry
    /// matches, the cache stays null, the search reruns on every access, and callers such as Setup
    /// fail when they dereference it.
    /// </summary>
    private PlayerUIElementsContainer LocalPlayerUIElementsContainer
    {
        get
        {
            if (_localPlayerUIElementsContainer == null)
            {
                _localPlayerUIElementsContainer = PlayerUIElements.Find(x => x.RepresentedPlayer == PlayerClientType.LocalPlayer);
            }
            return _localPlayerUIElementsContainer;
        }
    }

    private PlayerUIElementsContainer OtherPlayerUIElementsContainer
    {
        get
        {
            if (_otherPlayerUIElementsContainer == null)
            {
                _otherPlayerUIElementsContainer = PlayerUIElements.Find(x => x.RepresentedPlayer == PlayerClientType.OtherPlayer);
            }
            return _otherPlayerUIElementsContainer;
        }
    }

    public void Setup()
    {
        Player localPlayer = Level.Instance.GetPlayerForSlot(GameManager.Instance.LocalPlayerFaction);
        // The opponent's slot is derived from the local faction, so the two Player objects are
        // always opposite slots.
        Player opponentPlayer = Level.Instance.GetPlayerForSlot(Player.GetEnemySlotForSlot(GameManager.Instance.LocalPlayerFaction));

        MatchResultType result = GameManager.Instance.LastMatchResult.Result;

        // The fanfare plays only for a plain Win, not for EnemyLeftMatch, and only after the
        // one-second delay in the coroutine.
        if (result == MatchResultType.Win)
        {
            this.WaitBeforeFanfareCoroutine = StartCoroutine(this.Co_WaitBeforePlayfanfare());
        }

        MatchConfig currentConfig = GameManager.Instance.CurrentMatchConfig;

        //you only win trophies in player battles

        bool bFirendleBattle = currentConfig.IsChallengeMatch || currentConfig.MatchMode == MatchMode.Campaign || currentConfig.IsFriendlyBattle || (currentConfig.MatchMode == MatchMode.Replay);
        // Ranked means none of challenge, campaign, friendly or replay. This flag gates clan XP,
        // the trophy group and the matches-won groups further down.
        bool bRankedMatch = !bFirendleBattle;

        // This draw header is kept for Draw, Broken and any result the switch below does not list.
        string gameOverString                = StringUtility.GetLocalizedString("ingame_draw");

        string localWinnerString            = string.Empty;
        string opponentWinnerString         = string.Empty;

        bool bLocalPlayerWon = false;
        bool bLocalPlayerLost = false;

        string defaultName = StringUtility.GetLocalizedString("ui_match_defaultName");

        // In a replay the local name comes from the first replay player entry. Otherwise it is the
        // stored username, or the localized default when that name is null or empty.
        if ((currentConfig.MatchMode == MatchMode.Replay) && (currentConfig.ReplayData != null) && (currentConfig.ReplayData.PlayerInfos != null) && (currentConfig.ReplayData.PlayerInfos.Count > 0))
        {
            LocalPlayerUIElementsContainer.TxtPlayerName.text = currentConfig.ReplayData.PlayerInfos[0].Name;
        }
        else
        {
            LocalPlayerUIElementsContainer.TxtPlayerName.text = string.IsNullOrEmpty(GameManager.Instance.LocalPlayerUserName) ? defaultName : GameManager.Instance.LocalPlayerUserName;
        }

        OtherPlayerUIElementsContainer.TxtPlayerName.text = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name;

        // EnemyLeftMatch gets the same winner/lost labels as Win and differs only in the header
        // text.
        switch (result)
        {
            case MatchResultType.EnemyLeftMatch:
                gameOverString = StringUtility.GetLocalizedString("ingame_playerLeft");
                localWinnerString = StringUtility.GetLocalizedString("ingame_winner");
                opponentWinnerString = StringUtility.GetLocalizedString("ingame_lost");

                bLocalPlayerWon = true;
                bLocalPlayerLost = false;
                break;
            case MatchResultType.Win:
                gameOverString = StringUtility.GetLocalizedString("ingame_victory");
                localWinnerString = StringUtility.GetLocalizedString("ingame_winner");
                opponentWinnerString = StringUtility.GetLocalizedString("ingame_lost");

                bLocalPlayerWon = true;
                bLocalPlayerLost = false;
                break;

            case MatchResultType.Lose:
                gameOverString = StringUtility.GetLocalizedString("ingame_defeat");
                localWinnerString = StringUtility.GetLocalizedString("ingame_lost");
                opponentWinnerString = StringUtility.GetLocalizedString("ingame_winner");

                bLocalPlayerWon = false;
                bLocalPlayerLost = true;
                break;

            case MatchResultType.Draw:
            case MatchResultType.Broken:
                break;
        }

        GameOverHeaderTF.text = gameOverString;

        LocalPlayerUIElementsContainer.TxtPlayerResult.text = localWinnerString;
        // The background marks the winning side; on a draw or broken match both flags stay false,
        // so neither side is highlighted.
        LocalPlayerUIElementsContainer.GOBackground.SetActive(bLocalPlayerWon);
        LocalPlayerUIElementsContainer.PlayerAnimator.SetInteger("BattlePointsAmount", localPlayer.BattlePointsCount);

        // Show xp earned for clan members
        if (bRankedMatch && localPlayer.BattlePointsCount > 0 && ClanData.Current != null && !string.IsNullOrEmpty(ClanData.Current.clanName)) { 
            // XP shown is battle points times the configured per-point reward. For example, 3
            // points at an amount of 10 shows "+30". It is shown only in ranked matches with at
            // least one point while the player belongs to a named clan.
            clanXPAmountTF.text = "+" + (localPlayer.BattlePointsCount * GlobalAppData.instance.rewardDictionary["battlePoint_clanXPAmount"].amount);
            clanXPDisplay.SetActive(true);
        } else
        {
            clanXPDisplay.SetActive(false);
        }


        OtherPlayerUIElementsContainer.TxtPlayerResult.text = opponentWinnerString;
        OtherPlayerUIElementsContainer.GOBackground.SetActive(bLocalPlayerLost);
        OtherPlayerUIElementsContainer.PlayerAnimator.SetInteger("BattlePointsAmount", opponentPlayer.BattlePointsCount);

        // ShowTrophyChange activates this group again itself, so it only needs hiding here for
        // unranked matches.
        GrpEarnedTrophies.SetActive(bRankedMatch);

        if (bRankedMatch)
        {
            // Show trophies earned from match
            if (GameManager.Instance.LastMatchResult.CalculatedPlayerTrophyChange)
            {
                // The change is already known, so it is displayed at once. Otherwise the panel
                // waits for OnPlayerTrophiesAdjusted to supply it.
                this.ShowTrophyChange(GameManager.Instance.LastMatchResult.AdjustedPlayerTrophies);
            }
            else
            {
                GameManager.Instance.OnPlayerTrophiesAdjusted += this.ShowTrophyChange;
            }
        }

        // Show clan name

        ClanInfo aClanInfo = new ClanInfo();


        // Without a current named clan, the empty ClanInfo makes ShowClanInfoForPlayer show the
        // localized "no clan" text.
        if(ClanData.Current != null && !string.IsNullOrEmpty(ClanData.Current.clanName)){
            aClanInfo.ClanName = ClanData.Current.clanName;
            aClanInfo.ClanEmblemId = ClanData.Current.emblemID;
        }

        // Player1 always maps to the local container and Player2 to the other, whatever faction
        // the local player had.
        ShowClanInfoForPlayer(aClanInfo, PlayerSlot.Player1);
        ShowClanInfoForPlayer(currentConfig.EnemyInfo.ClanInfo, PlayerSlot.Player2);


        // Show matches won
        LocalPlayerUIElementsContainer.MatchesWonGroup.SetActive(bRankedMatch);
        OtherPlayerUIElementsContainer.MatchesWonGroup.SetActive(bRankedMatch);

        // These defaults cover a local loss: the local streak resets to 0 and the enemy's grows by
        // one, so an enemy streak of 4 shows 5.
        int localPlayerWinStreakLength = 0;
        int enemyWinStreakLength = currentConfig.EnemyInfo.WinStreakLength + 1;

        if (GameManager.Instance.LastMatchResult.PlayerWon)
        {
            // On a local win, the local pre-match streak grows by one and the enemy's resets to 0.
            localPlayerWinStreakLength = GameManager.Instance.CurrentMatchConfig.PlayerWinStreakBeforeMatch + 1;
            enemyWinStreakLength = 0;
        }
        else if (GameManager.Instance.LastMatchResult.LocalPlayerBattlePoints == GameManager.Instance.LastMatchResult.OtherPlayerBattlePoints)
        {
            // Equal battle points count as a draw, so both streaks are shown unchanged.
            localPlayerWinStreakLength = GameManager.Instance.CurrentMatchConfig.PlayerWinStreakBeforeMatch;
            enemyWinStreakLength = currentConfig.EnemyInfo.WinStreakLength;
        }

        LocalPlayerUIElementsContainer.TxtWinStreakLength.text = localPlayerWinStreakLength.ToString();
        OtherPlayerUIElementsContainer.TxtWinStreakLength.text = enemyWinStreakLength.ToString();

        // Do not show matches won in replay
        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay)
        {
            LocalPlayerUIElementsContainer.TxtWinStreakLength.gameObject.SetActive(false);
            OtherPlayerUIElementsContainer.TxtWinStreakLength.gameObject.SetActive(false);
        }

        // The reward group is switched on first and then hidden again by the exclusion check
        // below. Campaign wins are not in that exclusion list, so they still show a box.
        LuckyBoxUIElements.GOGroupRoot.SetActive(true);

        MatchResult matchResult = GameManager.Instance.LastMatchResult;


        if (currentConfig.IsChallengeMatch || !matchResult.PlayerWon || currentConfig.MatchType     == MatchType.Tutorial || currentConfig.IsFriendlyBattle || (currentConfig.MatchMode == MatchMode.Replay))
        {
            LuckyBoxUIElements.GOGroupRoot.SetActive(false);
        }
        else
        {

            // In PvP we receive info about the box that has been awarded while in PvE we don't receive the
            // that info because it's derived from the time that we've spent battling in the PvE map
            BoxInfo boxInfo = this.GetBoxInfo();

            LuckyBoxUIElements.ImgBoxIcon.sprite = GlobalAppData.instance.GetUnitIcon(boxInfo.IconId);
            LuckyBoxUIElements.TxtBoxName.text = boxInfo.LocalizedBoxName;
            
            // The bonus text appears only for a plain Win with a positive bonus for the local
            // streak. The percentage shown uses the local streak plus the enemy's pre-match
            // streak: for example, 3 and 2 look up the bonus for 5. In every other case the text
            // keeps whatever it already held.
            if (result == MatchResultType.Win && ProfileData.GetWinStreakBonusForStreakLength(localPlayerWinStreakLength) > 0)
            {
                TxtBoxSCBonus.text = "+" + ProfileData.GetWinStreakBonusForStreakLength(localPlayerWinStreakLength + GameManager.Instance.CurrentMatchConfig.EnemyInfo.WinStreakLength) + "% BONUS";
            }
        }
    }

    /// <summary>
    /// Kept so OnDestroy can stop the delayed fanfare if the panel goes away within the one-second
    /// wait.
    /// </summary>
    private Coroutine WaitBeforeFanfareCoroutine;

    
    private IEnumerator Co_WaitBeforePlayfanfare()
    {
        yield return new WaitForSeconds(1f);

        VictoryFanfareSFX.Play();
    }

    /// <summary>
    /// PvP builds the box from the cached key in the match config. Every other mode uses the fixed
    /// squad box.
    /// </summary>
    private BoxInfo GetBoxInfo()
    {
        if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.PvP)
        {
            BoxInfo info = new BoxInfo(GameManager.Instance.CurrentMatchConfig.CachedBoxInfo);
            return info;
        }

        BoxInfo boxInfo = new BoxInfo("squad_box", "squad_box_item");
        return boxInfo;
    }

    public struct BoxInfo
    {
        public string IconId;
        public string BoxName;

        /// <summary>
        /// Maps the cached key to its lucky-box entry's type, then to the first box type with that
        /// type. The name is that type's name and the icon is its iconID plus "_item". An unknown
        /// key makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public BoxInfo(string cachedBoxInfo)
        {
            boxTypeData data = GlobalAppData.instance.boxTypes.Find(x => x.type == GlobalAppData.instance.luckyBoxDictionary[cachedBoxInfo].type);
            this.BoxName = data.name;
            this.IconId = data.iconID + "_item";
        }

        /// <summary>
        /// The parameters are in (name, icon) order, so the squad box call passes "squad_box" as
        /// the name and "squad_box_item" as the icon.
        /// </summary>
        public BoxInfo(string boxName, string iconId)
        {
            this.BoxName = boxName;
            this.IconId = iconId;
        }

        public string LocalizedBoxName
        {
            get
            {
                // The localization key is the box name plus "_name", e.g. "squad_box_name".
                return StringUtility.GetLocalizedString(this.BoxName + "_name");
            }
        }
    }

    /// <summary>
    /// Serializable so the list entries can be set in the Unity inspector. RepresentedPlayer
    /// decides which lazy property picks up each entry.
    /// </summary>
    [System.Serializable]
    public class PlayerUIElementsContainer
    {
        public PlayerClientType RepresentedPlayer;
        public Text TxtPlayerName;
        public Text TxtPlayerClanName;
        public Image ImgPlayerClanEmblem;
        public Animator PlayerAnimator;
        public Text TxtPlayerResult;
        public GameObject GOBackground;
        public GameObject MatchesWonGroup;
        public Text TxtWinStreakLength;

    };

    [System.Serializable]
    public class LuckyBoxUIElementsContainer
    {
        public GameObject GOGroupRoot;
        public Image ImgBoxIcon;
        public Text TxtBoxName;
    }

    /// <summary>
    /// Removing the handler first means an event-driven call runs only once. Removing a handler
    /// that was never added does nothing, so direct calls from Setup are unaffected.
    /// </summary>
    public void ShowTrophyChange(int earnedTrophies)
    {
        GameManager.Instance.OnPlayerTrophiesAdjusted -= this.ShowTrophyChange;


        GrpEarnedTrophies.SetActive(true);
        TxtEarnedMedals.text = this.GetTrophyChange(earnedTrophies);
    }

    private string GetTrophyChange(int earnedTrophies)
    {
        // The three format sections give "+12" for positive, "-5" for negative and "0" for zero.
        return earnedTrophies.ToString("+#;-#;0");
    }

    /// <summary>
    /// The emblem is shown only when the clan has a non-empty name and an emblem id other than -1.
    /// A null or nameless ClanInfo shows the localized "no clan" text with the emblem hidden.
    /// </summary>
    private void ShowClanInfoForPlayer(ClanInfo clanInfo, PlayerSlot slot)
    {
        string clanNameToShow = StringUtility.GetLocalizedString("ingame_noClan");

        int clanEmblemId = -1;
        bool showClanEmblem = false;

        if (clanInfo != null && !string.IsNullOrEmpty(clanInfo.ClanName))
        {
            clanNameToShow = clanInfo.ClanName;
            clanEmblemId = clanInfo.ClanEmblemId;
            showClanEmblem = clanEmblemId != -1;
        }

        Text txtPlayerClanName = this.LocalPlayerUIElementsContainer.TxtPlayerClanName;
        Image imgClanEmblem = this.LocalPlayerUIElementsContainer.ImgPlayerClanEmblem;

        // Any slot other than Player2 writes to the local container.
        if (slot == PlayerSlot.Player2)
        {
            txtPlayerClanName = this.OtherPlayerUIElementsContainer.TxtPlayerClanName;
            imgClanEmblem = this.OtherPlayerUIElementsContainer.ImgPlayerClanEmblem;
        }

        txtPlayerClanName.text = clanNameToShow;
        imgClanEmblem.gameObject.SetActive(showClanEmblem);

        if (showClanEmblem)
        {

            imgClanEmblem.sprite = ClanData.GetClanEmblem(clanEmblemId);
        }
    }

    /// <summary>
    /// Runs even if Setup never subscribed, since removing an absent handler is harmless. The
    /// instance null check covers the manager already being gone at teardown.
    /// </summary>
    private void OnDestroy()
    {
        if (this.WaitBeforeFanfareCoroutine != null)
        {
            this.StopCoroutine(this.WaitBeforeFanfareCoroutine);
        }

        // Drops the pending trophy handler so the manager no longer calls into this panel.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnPlayerTrophiesAdjusted -= this.ShowTrophyChange;
        }
    }

    public void ReturnToMenu()
    {
        // The match is left before the return scene is requested.
        GameManager.Instance.LeaveMatch();
        GameManager.Instance.GoToReturnFromMatchScene();

    }
}
