/*
 * Button handlers for replay controls: they toggle this panel, set Level's playback speed, and
 * quit to the main menu.
 */
using UnityEngine;

public class ReplayControlUIHanlder : MonoBehaviour
{
    public void SetVisState(bool newState)
    {
        gameObject.SetActive(newState);
    }

    public void SetPlaybackSpeed(float newSpeed)
    {
        Level.Instance.SetPlaybackSpeed(newSpeed);
    }

    public void Quit()
    {
        // Playback speed returns to 1 before the match is left.
        Level.Instance.SetPlaybackSpeed(1.0f);
        GameManager.Instance.LeaveMatch();
        GameManager.Instance.AfterMatchCleanup();
        GameManager.Instance.GoToMainMenu();
    }
}
