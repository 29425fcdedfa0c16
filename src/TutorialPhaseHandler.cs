/*
 * Steps through one tutorial phase. Begin greys out buttons and either completes the phase at once
 * through its card or commander check, or shows the first stage. Progress then shows each stage in
 * turn, advancing only when the pressed button ID matches the buttonID of the stage shown last.
 * After the last stage it runs the completion callback, restores the buttons and deactivates
 * itself. A card click reaches Progress as "unitCard" when the card matches cardID.
 */
using UnityEngine;
#pragma warning disable 0168	//variable declared but not used.
#pragma warning disable 0219	//variable assigned but not used.
#pragma warning disable 0414

public class TutorialPhaseHandler : MonoBehaviour {
	public int index;
	private int stageIndex;

	[SerializeField]
	private TutorialStageHandler[] stages;
	[SerializeField]
	private bool bEquipCheck;
	[SerializeField]
	private string cardID;
	[SerializeField]
	private string commanderID;
	[SerializeField]
	private CanvasGroup[] buttonsToGreyOut;

	private System.Action onCompleteCallback;

	public void Begin(System.Action callback)
	{
		gameObject.SetActive(true);
		onCompleteCallback = callback;




		ProfileData playerData = GlobalAppData.instance.playerProfile;


		ToggleGreyOutButtons(true);

		if(string.IsNullOrEmpty(cardID) == false)
		{
			if(bEquipCheck)
			{
				foreach(string card in playerData.hands[playerData.currentHand].unitIDs)
				{
					if(card == cardID)
					{
						if(onCompleteCallback != null)
						{
							onCompleteCallback();
							ToggleGreyOutButtons(false);
							gameObject.SetActive(false);
							return;
						}
					}
					else
					{
						Progress(string.Empty);
					}
				}
			}

			// Reached without an equip match: a card already above level 1 completes the phase,
			// otherwise the first stage shows.
			CardCollectionInfo cardInfo = playerData.cardCollection[cardID];

			if(cardInfo.level > 1)
			{
				if(onCompleteCallback != null)
				{
					onCompleteCallback();
					ToggleGreyOutButtons(false);
					gameObject.SetActive(false);
				}
			}
			else
			{
				Progress(string.Empty);
			}
		}
		else if(string.IsNullOrEmpty(commanderID) == false)
		{
			string generalID = playerData.hands[playerData.currentHand].generalID;

			// The phase completes when the current hand's general differs from commanderID, so its
			// stages run only while that commander is equipped.
			if(string.Compare(commanderID, generalID) != 0)
			{
				if(onCompleteCallback != null)
				{
					onCompleteCallback();
					ToggleGreyOutButtons(false);
					gameObject.SetActive(false);
				}
			}
			else
			{
				Progress(string.Empty);
			}
		}
		else
		{
			Progress(string.Empty);
		}
	}

	public void Progress(string buttonID)
	{
		if(stages != null && stages.Length > 0)
		{
			// The stage shown last sets the button needed to advance, and before any stage shows
			// nothing is required. Example: with three stages and stageIndex 3, only
			// stages[2].buttonID completes the phase.
			string requiredButtonID = stageIndex == 0 ? string.Empty : stages[stageIndex - 1].buttonID;

			if(stageIndex == stages.Length && (string.IsNullOrEmpty(requiredButtonID) || string.Compare(buttonID, requiredButtonID) == 0))
			{
				if(onCompleteCallback != null)
				{
					onCompleteCallback();
				}
				ToggleGreyOutButtons(false);
				gameObject.SetActive(false);
				return;
			}

			if(string.IsNullOrEmpty(requiredButtonID) || string.Compare(buttonID, requiredButtonID) == 0)
			{
				for(int i = 0; i < stages.Length; i++)
				{
					stages[i].gameObject.SetActive(i == stageIndex);
				}

				stageIndex++;
				// Posts the new-user flow step as (index+1)*2 with the number of stages shown;
				// phase 0 at its first stage posts 2 and 1.
				GlobalAnalyticsManager.PostMenuNewUserFlow((index + 1) * 2, stageIndex);
			}
		}
		else
		{
			Debug.LogWarning("NUF PHASE : " + index + " HAS NO ASSIGNED STAGES");
		}
	}

	public void ProgressFromCardClick(int index)
	{
		HandData hand = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand];
		string cardID = hand.unitIDs[index];

		ProgressFromCardClick(cardID);
	}

	public void ProgressFromCardClick(string id)
	{
			if(string.Compare(id, cardID) == 0)
			{
				Progress("unitCard");
			}
	}

	void ToggleGreyOutButtons(bool bGreyOut)
	{
		if(buttonsToGreyOut != null)
		{
			foreach(CanvasGroup obj in buttonsToGreyOut)
			{
				obj.alpha = bGreyOut ? 0.2f : 1f;
			}
		}
	}
}
