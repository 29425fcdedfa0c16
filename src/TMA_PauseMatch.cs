/*
 * Tutorial action that freezes game time by setting Time.timeScale to 0, then marks itself
 * finished.
 */
using UnityEngine;


public class TMA_PauseMatch : TutorialMatchActionBase
{
	public override void Activate()
	{
		Time.timeScale = 0f;
		Finished = true;
	}
}
