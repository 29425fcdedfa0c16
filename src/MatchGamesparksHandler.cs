/*
 * Runs pre-match backend bookkeeping once the players exist. Start checks that the game manager,
 * the match config and the level are present, fetches the next multiplayer lucky box id for PvP
 * matches, and subscribes Setup to player creation. Setup then sends a pre-match trophy update and
 * resets a collected win-streak value. Replays skip all of it.
 */
using UnityEngine;

public class MatchGamesparksHandler : MonoBehaviour
{
    void Start ()
    {
        // The error codes add up, so one number reports which singletons are missing: 10 for the
        // game manager or config, 110 for the level, 120 for both.
        var fatalError = 0;

        if (GameManager.Instance == null || GameManager.Instance.CurrentMatchConfig == null)
        {
            fatalError += 10;
        }
        if(Level.Instance == null)
        {
            fatalError += 110;
        }

        if(fatalError>0)
        {
            if(IngameUI.Instance != null)
            {
                IngameUI.Instance.ShowFatalErrorPopup(fatalError);
            }
            return;
        }

        // Returning before the subscription means Setup never runs for replays.
        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay)
            return;

        Level.Instance.OnPlayersCreated += Setup;

        if(GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.PvP)
        {
            GetNextLuckyBoxId();
        }
    }

    void GetNextLuckyBoxId()
    {
        // The id arrives asynchronously and is only cached on the match config; a failure is just
        // logged, and CachedBoxInfo is left as it was.
        BackendManager.Instance.GetNextMultiplayerLuckyBoxId((id) =>
            {
                GameManager.Instance.CurrentMatchConfig.CachedBoxInfo = id;
            }, 
            (errorMsg) =>
            {
                Debug.LogError("There was an error when trying to get next multiplayer lucky box id: " + errorMsg);
            }
            );
    }

    void Setup()
    {
        var matchIsSingleplayer = GameManager.Instance.CurrentMatchConfig.MatchType == MatchType.SinglePlayer;
        var matchIsTournamentGame = GameManager.Instance.CurrentMatchConfig.UseTournamentSettings;
        var matchIsChallenge = GameManager.Instance.CurrentMatchConfig.MatchType == MatchType.Challenge;
        var matchIsFriendlyBattle = GameManager.Instance.CurrentMatchConfig.IsFriendlyBattle;
        var matchIsPVP = GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.PvP;

        // Trophy updates apply to every match that is neither single-player nor friendly; a
        // matched NPC passes its id, otherwise an empty string is sent.
        if (matchIsSingleplayer == false && matchIsFriendlyBattle == false)
        {
            BackendManager.Instance.PreMatchTrophyUpdate(GameManager.Instance.CurrentMatchConfig.EnemyInfo.Trophies, 
                GameManager.Instance.CurrentMatchConfig.MatchType, GameManager.Instance.CurrentMatchConfig.MatchedNPC == null ? string.Empty : GameManager.Instance.CurrentMatchConfig.MatchedNPC.NPCId);
        }

        if (matchIsPVP && !matchIsChallenge && !matchIsFriendlyBattle)
        {
            PlayerDataCollectorHandler.Instance.SetValueForElement("numCurrentMatchesWonInStreak", 0);
            PlayerDataCollectorHandler.Instance.UpdateBackendWithCollectedData();
        }
    }
}
