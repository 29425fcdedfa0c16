/*
 * Fills one clan store crate tile: a localized name, an icon, the price or sold-out text, and
 * remaining stock. Passing a null click callback shows the locked overlay and makes OnClick do
 * nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanShopCrateHandler : MonoBehaviour
{
	private StoreCrateData item = null;
	private Action<StoreCrateData> clickFunc = null;

	[SerializeField] private Text itemNameTF;
	[SerializeField] private Image iconHolder;

	[SerializeField] private Image[] currencyIcons;
	[SerializeField] private Text priceTF;

	[SerializeField] private GameObject inventoryDisplay;
	[SerializeField] private Text remainingInventoryTF;

	[SerializeField] private GameObject lockedDisplay;

	public void Initialise(StoreCrateData _item, Action<StoreCrateData> _clickFunc) {
		item = _item;
		clickFunc = _clickFunc;
		lockedDisplay.SetActive(clickFunc == null);

		UpdateItemDisplay ();
		UpdatePriceDisplay ();
		UpdateRemainingInventoryDisplay (); 
	}

	private void UpdateItemDisplay() {
		if (itemNameTF != null) {
			// The localization key is the crate name plus "_name".
			itemNameTF.text = StringUtility.GetLocalizedString(item.name + "_name");
		}

		iconHolder.gameObject.SetActive (true);
		iconHolder.sprite = GlobalAppData.instance.GetUnitIcon (item.iconId, false);
	}

	private void UpdatePriceDisplay() {
		for (int i = 0; i < currencyIcons.Length; i++) {
			// Only the icon at the index equal to the currency code's integer value is visible.
			currencyIcons [i].gameObject.SetActive(i == (int)item.currencyCode);
		}

		// Purchases at or past the limit show sold-out text instead of the price.
		if (item.purchaseAmount >= item.maxPurchaseAmount) {
			priceTF.text = StringUtility.GetLocalizedString("soldOut");
		} else {
			priceTF.text = item.GetCorrectPrice().ToString();
		}
	}

	private void UpdateRemainingInventoryDisplay() {
		int maxPurchaseCount = item.maxPurchaseAmount;
		int purchaseCount = item.purchaseAmount;

		// For example, a limit of 3 with 1 bought shows "2 remaining". With no limit or none left,
		// the display is hidden and its text is left unchanged.
		inventoryDisplay.SetActive (maxPurchaseCount > 0 && (maxPurchaseCount - purchaseCount) > 0);
		if (maxPurchaseCount > 0 && (maxPurchaseCount - purchaseCount) > 0) {
			remainingInventoryTF.text = (maxPurchaseCount - purchaseCount).ToString () + " " + StringUtility.GetLocalizedString ("remaining");
		}
	}

	public void OnClick()
	{
		if (clickFunc != null) {
			clickFunc(item);
		}
	}
}
