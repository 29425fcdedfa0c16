/*
 * Shows the fight button highlight only when a mission is available and no tutorial phase is
 * running.
 */
using UnityEngine;

public class TutorialButtonHighlightHandler : MonoBehaviour {

	[SerializeField]
	GameObject fightButtonHighlight;

	public void ToggleHighlight(bool bMissionAvailable)
	{
		if(TutorialUIManager.bTutorialPhaseActive())
		{
			fightButtonHighlight.SetActive(false);
		}
		else
		{
			fightButtonHighlight.SetActive(bMissionAvailable);
		}
	}
}
