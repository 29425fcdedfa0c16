using System;
using UnityEngine;

/// <summary>
/// One donation option: shows its soft currency amount and passes its uniqueID to the callback on
/// click.
/// </summary>
public class ClanCurrencyDonationButton : MonoBehaviour {
	private clanDonationData data;
	private Action<string> callback;

	[SerializeField] private UnityEngine.UI.Image icon;
	[SerializeField] private UnityEngine.UI.Text donationAmountTF;

	/// <summary>
	/// initialises the clancurrencydonationbutton and its displays
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="callback">Callback.</param>
	public void Initialise(clanDonationData data, Action<string> callback) {
		this.data = data;
		this.callback = callback;
		UpdateDisplay ();
	}

	/// <summary>
	/// updates the ui elements of the clancurrencydonationbutton
	/// </summary>
	private void UpdateDisplay() {
		if (donationAmountTF != null) {
			donationAmountTF.text = data.donateSCAmount.ToString();
		}
	}

	public void OnClick() {
		// Nothing is sent without an ID, since the donation is looked up by it.
		if (data == null || string.IsNullOrEmpty(data.uniqueID)) {
			UnityEngine.Debug.LogWarning ("CLAN CURRENCY DONATION BUTTON DATA IS NOT SET");
			return;
		}

		if (callback != null) {
			callback.Invoke(data.uniqueID);	
		}
	}
}
