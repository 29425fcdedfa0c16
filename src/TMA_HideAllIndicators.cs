/*
 * Tutorial action that removes every active indicator and then empties the controller's indicator
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class TMA_HideAllIndicators : TutorialMatchActionBase
{
	public override void Activate()
	{
		base.Activate();

		foreach(var pair in Controller.CurrentlyActiveIndicators)
		{
			pair.Value.Remove();
		}

		// Cleared after the loop, since changing a dictionary during foreach throws.
		Controller.CurrentlyActiveIndicators.Clear();

		MarkActionAsFinished();
	}
}
