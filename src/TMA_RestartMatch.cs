/*
 * Sets the restart flag and loads the return-from-match scene, where ReturnFromMatchHandler
 * reloads the arena.
 */
using UnityEngine;

public class TMA_RestartMatch : TutorialMatchActionBase
{
	public override void Activate()
	{
		base.Activate();

		MarkActionAsFinished();

		GameManager.Instance.Restart = true;
		GameManager.Instance.GoToReturnFromMatchScene();
	}
}
