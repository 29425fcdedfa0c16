/*
 * Shows the challenge-ended popup once, when this object is enabled while
 * ChallengeManager.ChallengeEnded is set, and records that in PlayerPrefs; a successful join in
 * ChallengesPopupHandler resets that key to 0 so the next end can show.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeEndedPopupHandler : MonoBehaviour
{
    //unity setup
    [SerializeField] private GameObject popup;

    //internal variables
    private bool challengeEndedShowen = false;

    void OnEnable()
    {
        challengeEndedShowen = (PlayerPrefs.GetInt("challengeEndedShowen") == 1) ? true : false;
        if (ChallengeManager.ChallengeEnded && !challengeEndedShowen)
        {
            popup.SetActive(true);
            PlayerPrefs.SetInt("challengeEndedShowen", 1);
            challengeEndedShowen = true;
        }
    }

    public void closeButtonPressed()
    {
        popup.SetActive(false);
        ChallengeManager.ChallengeEnded = false;
    }
}
