/*
 * Shows the hard-currency cost of resetting loot box timers at the player's level, makes the buy
 * button clickable only when the profile holds at least that much, and colours the cost as blocked
 * otherwise. Initialise must run before OnClick, since it stores the cost and the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Stratosphere;

public class RefillLootBoxesPopupHandler : MonoBehaviour
{
	[SerializeField]
	private Text costTF;

	private int cost;

	[SerializeField]
	private Button buyButton;

	//-------------------------------------------------
	private System.Action SuccessCallback;


	//-------------------------------------------------
	public void Initialise (System.Action success)
	{
		SuccessCallback = success;
		cost = GlobalAppData.instance.GetPlayerLevelInfo().resetBoxCosts;

		costTF.text = cost.ToString();

		buyButton.interactable = GlobalAppData.instance.playerProfile.hardCurrency >= cost;

		if (!buyButton.interactable)
		{
			costTF.color = GlobalColors.Instance.BlockedColor;
		}

	}

	//-------------------------------------------------
	public void OnClick()
	{
        GlobalAppData.instance.ResetLootTimer (cost, resetLootTimerCallback);
    }

    /// <summary>
    /// The CloudCodeResult is not inspected; the stored callback runs whenever the reset reports
    /// back, if one was given.
    /// </summary>
    private void resetLootTimerCallback(CloudCodeResult success)
	{
		if (SuccessCallback != null)
		{
			SuccessCallback ();
		}
	}
}
