/*
 * Counts back button presses for opening a debug menu and clears the count when a reset timer
 * fires. Start creates the Stopwatch and hooks its OnTimeIsUp event to HandleResetTimeUp, which
 * stops the timer and sets the count back to zero.
 */
using Warzone.Systems;
using UnityEngine;

public class GameManagerDebugHelper : MonoBehaviour 
{
  public int BackButtonHitAmountToOpenDebugMenu;
	
  private int TimesBackButtonHit;

	public float TimeUntilBackButtonHitsReset;
	private Stopwatch HitResetTimer;
	private bool ShowMenu;
	/// <summary>
	/// True while a Level instance exists.
	/// </summary>
	private bool InMatch {get{ return Level.Instance != null;}}

	public GameObject MenuRoot
	{
		get
		{
			// Searched by tag on every access; returns null when no active object carries the tag.
			return GameObject.FindWithTag("MainMenuDebugUI");
		}
	}

	void Start()
	{
		HitResetTimer = new Stopwatch();
  	HitResetTimer.OnTimeIsUp += HandleResetTimeUp;
  }

  private void HandleResetTimeUp()
  {
    HitResetTimer.Stop();
    TimesBackButtonHit = 0;
  }

  void Update()
  {
	}
}
