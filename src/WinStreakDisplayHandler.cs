/*
 * Shows the player's current win streak and its bonus percentage once, at Start. The streak comes
 * from PlayerDataCollectorHandler's current player data and the bonus from the player profile.
 * When no streak is stored or the streak is zero, it clears the text and hides its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinStreakDisplayHandler : MonoBehaviour
{
    [SerializeField]
    private Text winStreakTF;

    private void Start()
    {
        DisplayCurrentWinStreak();
    }

    private void DisplayCurrentWinStreak()
    {
        int currentWinStreak = 0;
        var currentPlayerData = PlayerDataCollectorHandler.Instance.CurrentPlayerData;
        if (currentPlayerData.ContainsKey("numCurrentMatchesWonInStreak"))
        {
            // A missing key is treated as a streak of 0.
            currentWinStreak = currentPlayerData["numCurrentMatchesWonInStreak"];
        }

        if (currentWinStreak.Equals(0))
        {
            winStreakTF.text = string.Empty;
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);

            int winStreakBonus = GlobalAppData.instance.playerProfile.GetWinStreakBonusForPlayer();
            // For example, a streak of 3 with a bonus of 15 shows "3 (15% Bonus)".
            winStreakTF.text = currentWinStreak.ToString() + " (" + winStreakBonus.ToString() + "% Bonus)";
        }
    }
}
