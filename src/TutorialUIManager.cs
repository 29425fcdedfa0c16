/*
 * Picks the active tutorial phase from the player's completed tutorial missions, opens the
 * campaign map and begins that phase. The phase is cleared when it reports its end. Button and
 * card presses are forwarded to the active phase, and other UI reads a static check for whether a
 * phase is running. It also switches between the campaign map and the deck screen.
 */
using UnityEngine;
using System.Collections.Generic;
#pragma warning disable 0168	//variable declared but not used.
#pragma warning disable 0219	//variable assigned but not used.
#pragma warning disable 0414

public class TutorialUIManager : MonoBehaviour {

	[SerializeField]
	private GameObject campaignMapElements;
	[SerializeField]
	private GameObject menuScreenRoot;
	[SerializeField]
	private DeckScreenHandler deckScreen;
	[SerializeField]
	private TutorialPhaseHandler[] tutorialPhases;
	/// <summary>
	/// Static so bTutorialPhaseActive works without an instance; null means no phase is running.
	/// </summary>
	private static TutorialPhaseHandler currentTutorialPhase;
	private int tutorialMissionsIndex;
	[SerializeField]
	private CampaingMapUIHandler mapHandler;
	void Awake()
	{
		GetActivePhase();

		GoToCampaignMap();

		// A phase that completes inside Begin calls OnEndOfPhase at once and clears itself here.
		if(currentTutorialPhase != null)
		{
			currentTutorialPhase.Begin(OnEndOfPhase);
		}
	}

	void Start()
	{
		GameManager.Instance.FireOnMenuLoaded();
	}

	public void GoToCampaignMap()
	{
		campaignMapElements.SetActive(true);
		menuScreenRoot.SetActive(false);
		mapHandler.OnReturnFromDeck();
	}

	public void GoToDeckScreen()
	{
		campaignMapElements.SetActive(false);
		menuScreenRoot.gameObject.SetActive(true);
		deckScreen.Initialise();
	}

	void GetActivePhase()
	{
		List<missionData> tutorialMissionDataList = GlobalAppData.instance.RequestCampaignMission(0, 0);
		// Starts at -1 so the count of completed tutorial missions becomes a zero-based index: one
		// completed mission selects phase index 0, and none leaves no phase.
		tutorialMissionsIndex = -1;

		foreach(missionData tutMissionData in tutorialMissionDataList)
		{
			if(GlobalAppData.instance.playerProfile.campaignMissionStats.ContainsKey(tutMissionData.uniqueID))
			{
				tutorialMissionsIndex++;
			}
		}

		currentTutorialPhase = null;

		if(tutorialMissionsIndex < 0)
		{
			Debug.LogWarning("INDEX IS OUT OF BOUNDS");
			return;
		}

		foreach(TutorialPhaseHandler phase in tutorialPhases)
		{
			if(tutorialMissionsIndex == phase.index)
			{
				currentTutorialPhase = phase;
				break;
			}
		}
	}

	void OnEndOfPhase()
	{
		Debug.LogWarning("END OF CURRENT NUF PHASE");
		currentTutorialPhase = null;
	}

	public void OnTutorialButtonPressed(string id)
	{
		if(currentTutorialPhase != null)
		{
			currentTutorialPhase.Progress(id);
		}
	}

	public void OnTutorialCardPressed(int index)
	{
		if(currentTutorialPhase != null)
		{
			currentTutorialPhase.ProgressFromCardClick(index);
		}
	}

	public void OnTutorialCardPressed(string id)
	{
		if(currentTutorialPhase != null)
		{
			currentTutorialPhase.ProgressFromCardClick(id);
		}
	}

	public static bool bTutorialPhaseActive()
	{
		return (currentTutorialPhase != null);
	}

	public void ReinitialiseDeckScreen()
	{
		deckScreen.Initialise();
	}
}
