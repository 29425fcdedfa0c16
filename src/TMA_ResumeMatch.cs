/*
 * Tutorial action that restores normal game speed with Time.timeScale 1, then marks itself
 * finished.
 */
using UnityEngine;

public class TMA_ResumeMatch : TutorialMatchActionBase
{
	public override void Activate()
	{
		Time.timeScale = 1f;
		Finished = true;
	}
}
