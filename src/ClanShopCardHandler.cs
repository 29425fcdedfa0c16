/*
 * Fills one clan store card tile. It first finds the clan store entry whose uniqueID matches the
 * item id. For "card" entries it shows the unit icon, cost, rarity colours, upgrade display, the
 * player's level or a "new" tag, the price or sold-out text and remaining stock, and enables the
 * button by ownership and max level. Other entry types are only logged. The item and callback are
 * stored before any lookup, so OnClick passes the item on even when display setup is skipped.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ClanShopCardHandler : MonoBehaviour
{
	[SerializeField] private Button button;

	//card related assets
	[SerializeField] private CardColorSetter ColorSetter;
	[SerializeField] private Image iconHolder;

	[SerializeField] private GameObject costDisplay;
	[SerializeField] private Text costTF;

	[SerializeField] private GameObject levelDisplay;
	[SerializeField] private Text levelTF;

	[SerializeField] private GameObject PriceDisplay;
	[SerializeField] private Text priceTF;

	[SerializeField] private GameObject inventoryDisplay;
	[SerializeField] private Text remainingInventoryTF;

	[SerializeField] private GameObject[] currencyIcons;
	[SerializeField] private CardUpgradeDisplay upgradeDisplay;

	private StoreCardData item = null;
	private Action<StoreCardData> clickFunc = null;

	public void Initialise(StoreCardData _item, int _index, Action<StoreCardData> _clickFunc) {
		item = _item;
		clickFunc = _clickFunc;

		// FirstOrDefault yields null when no entry matches, which leads to the warning branch
		// below.
		ClanStore item_clan_store = GlobalAppData.instance.clanStoreData.FirstOrDefault(c => c.uniqueID == item.id);
		if (item_clan_store != null) {
			
			if(item_clan_store.type == "card"){
				DisplayUnitInfo(item_clan_store);
				UpdateLevelDisplay (item_clan_store.playerReward);
				
				UpdateCardPriceDisplay();
				UpdateRemainingInventoryDisplay();

				UpdateButtonState(item_clan_store.playerReward);
			}
			else{
				Debug.Log("ITEM IS A BOX, HANDLING THIS LATER");
			}

		} else {
			Debug.LogWarning("UNABLE TO FIND ClanStore item using  : " + item.id);
		}
	}

	private void DisplayUnitInfo(ClanStore item) {
		// For card entries, playerReward holds the unit ID used as the key here and for the level
		// and button checks.
		unitData unit = GlobalAppData.instance.unitsDictionary [item.playerReward];
		iconHolder.gameObject.SetActive (true);
		iconHolder.sprite = GlobalAppData.instance.GetUnitIcon (unit.uniqueID, false);
		if (costDisplay != null) {
			costTF.text = unit.cost.ToString();
			// The cost text is always written, but the display is hidden for a cost of 0.
			costDisplay.gameObject.SetActive((unit.cost > 0));
		}

		if (ColorSetter != null) {
			ColorSetter.SetColorsForRarity (unit.rarity);
		}

		if (upgradeDisplay != null) {
			upgradeDisplay.Initialise (unit.uniqueID, null);
		}
	}

	private void UpdateButtonState(string unitID){
		if(button != null){
			if(GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unitID)){
				//a card upgrade, handle the ontap behaviour here
				UpgradeInformation upgradeInfo = GlobalAppData.instance.GetUpgradeInfo (unitID, -1, null);
				// An owned card stays clickable only below the max level for its rarity. For
				// example, level 10 against a max of 10 disables it. Unowned cards are always
				// clickable as new unlocks.
				if (upgradeInfo.cardInfo.level < GlobalAppData.instance.upgrades[upgradeInfo.unit.rarity].MaxLevel){
					button.interactable = true;
				}
				else{
					button.interactable = false;
				}
				
			}
			else{
				//this is a new card unlock
				button.interactable = true;
			}
		}
	}

	private void UpdateCardPriceDisplay() {
		for (int i = 0; i < currencyIcons.Length; i++) {
			// Shows only the icon whose index equals the currency code's integer value, so the
			// icon array must follow the enum order.
			currencyIcons [i].SetActive (i == (int)item.currencyCode);
		}

		// Sold out once purchases reach the limit. A maxPurchaseAmount of 0 with 0 purchases also
		// reads as sold out.
		if (item.purchaseAmount >= item.maxPurchaseAmount) {
			priceTF.text = StringUtility.GetLocalizedString("soldOut");
		} else {
			priceTF.text = item.GetCorrectPrice().ToString();
		}
	}

	private void UpdateRemainingInventoryDisplay() {
		int maxPurchaseCount = item.maxPurchaseAmount;
		int purchaseCount = item.purchaseAmount;

		// Shown only for a positive limit with stock left. For example, a max of 5 with 3 bought
		// gives "2 remaining".
		inventoryDisplay.SetActive (maxPurchaseCount > 0 && (maxPurchaseCount - purchaseCount) > 0);
		if (maxPurchaseCount > 0 && (maxPurchaseCount - purchaseCount) > 0) {
			remainingInventoryTF.text = (maxPurchaseCount - purchaseCount).ToString () + " " + StringUtility.GetLocalizedString ("remaining");
		}
	}

	protected void UpdateLevelDisplay(string itemID, bool bShow = true) {
		if (levelDisplay == null) {
			Debug.LogWarning("Level display has not been assigned on the store card prefab");
			return;
		}
		
		// Reset first, so every early return below leaves the level hidden and blank.
		levelDisplay.SetActive(false);
		levelTF.text = String.Empty;
		
		if (bShow) {
			if (item == null || String.IsNullOrEmpty(itemID)) {
				Debug.LogWarning("EITHER ITEM OR PLAYER REWARD ARE NOT SET");
				return;
			}
			
			levelDisplay.SetActive(true);

			//allow the cards to show level even though already unlocked before
			if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(itemID)) {
				CardCollectionInfo cardInfo = GlobalAppData.instance.playerProfile.cardCollection[itemID];
				levelTF.text = StringUtility.GetLocalizedString("level") + " " + cardInfo.level.ToString();
			} else {
				levelTF.text = StringUtility.GetLocalizedString("new");
			}
		}
	}

	public void OnClick()
	{
		if (clickFunc != null) {
			clickFunc(item);
		}
	}
}
