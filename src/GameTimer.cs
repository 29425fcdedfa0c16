using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the Game Timer ui object.
/// </summary>
public class GameTimer : MonoBehaviour {

  #region Inspector

  /// <summary>
  /// Prefab for the text mesh.
  /// </summary>
  public Text TimeText;

  /// <summary>
  /// Animator that is used to show and hide the game timer.
  /// </summary>
  public Animator VisStateAnimator;

  #endregion

  /// <summary>
  /// Subscribes without ever unsubscribing, so Level.Instance must exist before this Start runs and
  /// keeps a reference to this timer.
  /// </summary>
  private void Start()
  {
    Level.Instance.OnGameTimeChanged += HandleGameTimeChanged;
    Level.Instance.OnGameStateChanged += HandleGameStateChanged;
  }

  private void HandleGameTimeChanged(float newTime)
  {
    string clockTime = ConvertToClockTime(newTime);
    TimeText.text = clockTime;
  }

  private string ConvertToClockTime(float newTime)
  {
    // Truncation toward zero; 125.7 seconds gives minutes 2 and seconds 5, shown as "2:05".
    // Negative times would show a leading minus.
    int minutes = (int)(newTime / 60.0f);
    int seconds = (int)(newTime - minutes * 60);

    string timeAsString = minutes.ToString() + ":" + seconds.ToString("00");
    return timeAsString;
  }

  private void HandleGameStateChanged(MatchState state)
  {
    // Only turns red; nothing here resets the color for a later state.
    if (state == MatchState.Overtime)
    {
      TimeText.color = Color.red;
    }
  }

  /// <summary>
  /// Shows/Hides the game timer.
  /// </summary>
  public void SetVizActivation(bool newState) {
    VisStateAnimator.SetBool("on", newState);
  }
}
