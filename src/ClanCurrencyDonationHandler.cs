/*
 * Runs the clan currency donation popup. Each button is bound to one donation entry, and a click
 * opens a purchase confirmation that presents the donation as a soft-currency crate. Confirming
 * passes the chosen donation ID to the function given to Initialise. The ID picked at click time
 * is kept in a field, so the confirmation callback, which receives only the crate, can still
 * report which donation was chosen.
 */
using System;
using UnityEngine;

public class ClanCurrencyDonationHandler : MonoBehaviour {
	private string currentDonatationID;
	[SerializeField] private ClanCurrencyDonationButton[] clanCurrencyDonationButtons;

	[SerializeField] private PurchaseConfirmationHandler purchaseConfirmationHandler;

	private Action<string> donateFunction;

	public void Initialise(Action<string> donateFunc) {
		this.gameObject.SetActive (true);
		donateFunction = donateFunc;
		PopulateClanCurrencyDonationButtons (donateFunc);
	}

	private void PopulateClanCurrencyDonationButtons(Action<string> donateFunc) {
		// Buttons and GlobalAppData.clanDonationData entries are paired by position, so that list
		// needs at least as many entries as there are buttons.
		for (int i = 0; i < clanCurrencyDonationButtons.Length; i++) {
			clanCurrencyDonationButtons [i].Initialise (GlobalAppData.instance.clanDonationData [i], OpenPurchaseConfirmationHandler);
		}
	}

	private void OpenPurchaseConfirmationHandler(string donateID) {
		// Kept for PurchaseCrateConfirm. A second click before confirming replaces it, and the
		// last clicked ID is the one donated.
		currentDonatationID = donateID;
		clanDonationData data = GlobalAppData.instance.clanDonationDataDictionary[donateID];

		if (data != null) {
			rewardData reward = GlobalAppData.instance.rewardDictionary[data.reward];
			if (reward != null) {
				//right now this is only showing lucky boxes as an option to donate for
				if (reward.type == "lb") {
					StoreCrateData crate = BackendManager.Instance.getCrateInfo(reward.itemID, 1);

					//we have to overrule the default crate data, and specify it as a donation
					crate.cost = data.donateSCAmount;
					crate.currencyCode = CurrencyType.SoftCurrency;
					crate.name = GlobalAppData.instance.luckyBoxDictionary[reward.itemID].name;
					crate.iconId = GlobalAppData.instance.luckyBoxDictionary[reward.itemID].name;

					purchaseConfirmationHandler.gameObject.SetActive(true);
					purchaseConfirmationHandler.Initialise(crate, PurchaseCrateConfirm);
				} else {
					Debug.LogError("Unhandled reward: " + reward.itemID);
				}
			} else {
				Debug.LogError ("Could not find reward: " + data.reward);
			}
		} else {
			Debug.LogError ("Could not find donationData: " + donateID);
		}
	}

	private void PurchaseCrateConfirm(StoreItemData crate) {
		// Sends the stored donation ID rather than anything from the crate argument.
		donateFunction.Invoke(currentDonatationID);
	}

	public void Close() {
		this.gameObject.SetActive (false);
	}
}
