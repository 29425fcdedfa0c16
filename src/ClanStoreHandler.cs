/*
 * Runs the clan store popup. It requests store data and then either lists purchasable cards and
 * crates under a restock countdown, or shows a reloading view that counts down to the next store
 * unlock. When either countdown ends, Initialise runs again to refetch. Purchases pass through one
 * shared confirmation popup: the tap handler records the chosen card index or crate id, the
 * confirm handler checks the purchase limit and the balance before calling the backend, and the
 * purchase callback swaps in the store data returned with the transaction, refreshes the affected
 * entry and sends analytics. Timers are started and cancelled by method name through Invoke, and
 * ClosePopup cancels them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class ClanStoreHandler : MonoBehaviour {
	[SerializeField] private Transform cardContentRoot;
	[SerializeField] private Transform boxContentRoot;
	[SerializeField] private Transform leaderBoxContentRoot;
	[SerializeField] private GameObject cardHeader;
	[SerializeField] private GameObject boxHeader;
	[SerializeField] private GameObject leaderBoxHeader;
	[SerializeField] private GameObject leaderBoxBorder;
	[SerializeField] private Text storeRefreshTF;
	[SerializeField] private PurchaseConfirmationHandler purchaseConfirmPopup;

	// card
	[SerializeField] private ClanShopCardHandler UnitCardPrefab;
	private ClanShopCardHandler[] storeCardHandlers;

	// box
	[SerializeField] private ClanShopCrateHandler crateCardPrefab;
	[SerializeField] private GameObject storeItemsRoot;
	[SerializeField] private GameObject storeRefreshingRoot;
	private Dictionary<string, ClanShopCrateHandler> storeCrateHandlers;

	/// <summary>
	/// Replaced wholesale by each fetch and by each successful transaction.
	/// </summary>
	private ClanStoreData storeData;

	// this is so we can update the purchased item
	private int purchasedCard;
	private string purchasedCrate;



	// determine if refreshing (show refreshing overlay and wait)
	// if needs refresh, refresh
	// if not, just display contents
	public void Initialise() {
		// Also the target of the delayed Invoke("Initialise", 1) calls, which reopen the popup and
		// refetch when a countdown ends.
		this.gameObject.SetActive(true);
		ClanCityUIHandler.instance.ToggleOverlay(true);
		GlobalAppData.instance.RequestClanStoreData(this.DataReciever);
	}

	/// <summary>
	/// A failed request only logs a warning. Whether the popup closes depends solely on the data
	/// being null. A remaining time of 0 means the current store is open and its items can be
	/// listed.
	/// </summary>
	private void DataReciever(bool bSuccess, ClanStoreData _storeData) {
		if( bSuccess == false ) {
			Debug.LogWarning("ERROR REQUESTING CLAN SHOP");
		}
		storeData = _storeData;
		if( storeData == null ) {
			Debug.LogWarning("CLAN STORE DATA IS NULL");
			this.ClosePopup();
			return;
		}
		int remainingSeconds = storeData.GetRemainingSecondsToUnlockNextStore();
		if( remainingSeconds == 0 ) {
			this.UpdateRefreshTimeDisplay();
			int seconds = TimeHelper.GetSecondsUntilTargetTime(storeData.resetTimer);
			// The per-second restock countdown runs while the restock time is still ahead.
			if( seconds > 0 ) {
				// Called by name after 1 second and then every second, until the restock time
				// passes or ClosePopup cancels it.
				this.InvokeRepeating("UpdateRefreshTimeDisplay", 1, 1);
			}
			this.PopulateScrollingList();
			this.ToggleStoreReloadingDisplay(false);
			ClanCityUIHandler.instance.ToggleOverlay(false);
		}
		else {
			this.ToggleStoreReloadingDisplay(true);
			ClanCityUIHandler.instance.ToggleOverlay(false);
			// Starts at once (0 delay) so the seconds text is filled immediately, then repeats
			// every second.
			this.InvokeRepeating("UpdateStoreResetTimer", 0, 1);
		}
	}

	/// <summary>
	/// Runs each second while items are shown. If the store is still open, it updates the restock
	/// text, and once the reset time is reached it stops itself and refetches one second later. If
	/// the store has become locked, it switches to the reloading view and its seconds countdown.
	/// </summary>
	private void UpdateRefreshTimeDisplay() {
		int remainingSeconds = storeData.GetRemainingSecondsToUnlockNextStore();
		if( remainingSeconds == 0 ) {
			DateTime date = TimeHelper.ParseStringToTime(storeData.resetTimer, true);
			storeRefreshTF.text = TimeHelper.GetRemainingTimeString(date);
			int seconds = TimeHelper.GetSecondsUntilTargetTime(storeData.resetTimer);
			if( seconds <= 0 ) {
				this.CancelInvoke("UpdateRefreshTimeDisplay");
				this.Invoke("Initialise", 1);
			}
		}
		else {
			this.CancelInvoke("UpdateRefreshTimeDisplay");
			this.ToggleStoreReloadingDisplay(true);
			this.InvokeRepeating("UpdateStoreResetTimer", 0, 1);
		}
	}

	/// <summary>
	/// Shows the seconds left, e.g. 42 becomes "42s". At zero it stops itself and refetches after
	/// one second.
	/// </summary>
	private void UpdateStoreResetTimer() {
		int remainingSeconds = storeData.GetRemainingSecondsToUnlockNextStore();
		if( remainingSeconds == 0 ) {
			this.CancelInvoke("UpdateStoreResetTimer");
			this.Invoke("Initialise", 1);
		}
		else {
			storeRefreshTF.text = remainingSeconds.ToString() + "s";
		}
	}

	private void ToggleStoreReloadingDisplay(bool bShow) {
		this.storeItemsRoot.SetActive(!bShow);
		this.storeRefreshingRoot.SetActive(bShow);
	}

	/// <summary>
	/// Old entries are cleared from all three roots first, so repeated Initialise calls rebuild the
	/// lists instead of stacking duplicates.
	/// </summary>
	private void PopulateScrollingList() {
		this.ClearScrollingList(cardContentRoot);
		this.ClearScrollingList(boxContentRoot);
		this.ClearScrollingList(leaderBoxContentRoot);
		this.PopulateCards();
		this.PopulateCrates();
	}

	private void PopulateCards() {
		// A null card list is treated as empty, which hides the card header and leaves an empty
		// handler array.
		int num = (storeData.cards == null) ? 0 : storeData.cards.Count;
		this.cardHeader.SetActive(num > 0);
		// Handler index i always matches storeData.cards[i], which lets the purchase callback use
		// one index for both.
		this.storeCardHandlers = new ClanShopCardHandler[num];
		for( int i = 0; i < num; i++ ) {
			this.storeCardHandlers[i] = Instantiate(UnitCardPrefab);
			this.refreshCardhandler(this.storeCardHandlers[i], this.storeData.cards[i], i);
			this.storeCardHandlers[i].gameObject.transform.SetParent(this.cardContentRoot, false);
		}
	}

	private void PopulateCrates() {
		// categorise crates
		List<StoreCrateData> boxes = new List<StoreCrateData>();
		List<StoreCrateData> leaderBoxes = new List<StoreCrateData>();
		foreach( StoreCrateData crate in storeData.crates ) {
			// Crates of any other item type are left out of both lists.
			switch( crate.GetStoreItemType() ) {
				case StoreItemType.Box:
					boxes.Add(crate);
					break;
				case StoreItemType.LeaderBox:
					leaderBoxes.Add(crate);
					break;
			}
		}

		int num = boxes.Count;
		this.boxHeader.SetActive(num > 0);
		// Keyed by crate id. A duplicate id across boxes and leader boxes makes Add throw an
		// ArgumentException.
		this.storeCrateHandlers = new Dictionary<string, ClanShopCrateHandler>();
		for( int i = 0; i < num; i++ ) {
			ClanShopCrateHandler box = Instantiate(this.crateCardPrefab);
			box.gameObject.transform.SetParent(this.boxContentRoot, false);
			this.storeCrateHandlers.Add(boxes[i].id, box);
			this.refreshCrate(boxes[i]);
		}

		ClanRoleType role = ClanData.Current.GetMyRole();
		int num2 = leaderBoxes.Count;
		this.leaderBoxHeader.SetActive(num2 > 0);
		this.leaderBoxBorder.SetActive(num2 > 0);
		this.leaderBoxContentRoot.gameObject.SetActive(num2 > 0);
		for( int i = 0; i < num2; i++ ) {
			ClanShopCrateHandler box = Instantiate(this.crateCardPrefab);
			box.gameObject.transform.SetParent(this.leaderBoxContentRoot, false);
			this.storeCrateHandlers.Add(leaderBoxes[i].id, box);
			// Leader boxes are purchasable only when the local member is the clan leader. For
			// everyone else they are shown with no purchase callback.
			this.refreshCrate(leaderBoxes[i], role == ClanRoleType.Leader);
		}
	}

	private void ClearScrollingList(Transform root) {
		int childCount = root.childCount;
		if( childCount > 0 ) {
			// Destroy is deferred to the end of the frame, so the children still exist during this
			// loop and each index stays valid.
			for( int i = childCount - 1; i >= 0; i-- ) {
				Destroy(root.GetChild(i).gameObject);
			}
		}
	}

	/// <summary>
	/// Stores the list index on the item so the tapped card can be found again, and caches the
	/// current price for display.
	/// </summary>
	private void refreshCardhandler(ClanShopCardHandler storeCardHandler, StoreCardData item, int index) {
		// this is to allow easy lookup when the button is tapped
		item.number = index;

		item.currentCost = item.GetCorrectPrice();
		storeCardHandler.Initialise(item, index, this.PurchaseCard);
	}

	private void refreshCrate(StoreCrateData data, bool bEnabled = true) {
		// Disabled crates get a null callback, so tapping them has no purchase action.
		Action<StoreCrateData> callback = null;
		if( bEnabled ) {
			callback = this.PurchaseCrate;
		}
		this.storeCrateHandlers[data.id].Initialise(data, callback);
	}



	//=============================================
	//  PURCHASING
	//=============================================

	private void PurchaseCard(StoreCardData data) {
		// The price is recomputed before the popup opens, so the confirmation shows the current
		// cost.
		data.currentCost = data.GetCorrectPrice();
		purchaseConfirmPopup.PurchaseCompleteCallback(true);
		purchaseConfirmPopup.Initialise(data, this.PurchaseCardsConfirm);
		this.purchasedCard = data.number;
	}

	private void PurchaseCrate(StoreCrateData data) {
		purchaseConfirmPopup.Initialise(data, this.PurchaseCrateConfirm);
		this.purchasedCrate = data.id;
	}

	private void PurchaseCardsConfirm(StoreItemData item, bool bMultiple = false) {
		StoreCardData card = (StoreCardData) item;
		// When the purchase limit is reached, the confirm does nothing and shows no message.
		if( card.purchaseAmount >= card.maxPurchaseAmount ) {
			return;
		}


		bool afford = this.AffordCheck(card);
		if( afford ) {
			ClanCityUIHandler.instance.ToggleOverlay(true);
			BackendManager.Instance.PurchaseClanStoreItem(card.id, this.CardPurchaseCallback);
		}
		else {
			this.ShowErrorMessage("Err_header", "notEnoughCurrency", null);
		}
	}

	private void PurchaseCrateConfirm(StoreItemData item, bool bMultiple = false) {
		StoreCrateData crate = (StoreCrateData) item;
		if( crate.purchaseAmount >= crate.maxPurchaseAmount ) {
			return;
		}
		bool afford = this.AffordCheck(crate);
		if( afford ) {
			ClanCityUIHandler.instance.ToggleOverlay(true);
			BackendManager.Instance.PurchaseClanStoreItem(item.id, this.CratePurchaseCallback);
		}
		else {
			this.ShowErrorMessage("Err_header", "notEnoughCurrency", null);
		}
	}

	/// <summary>
	/// Cards are priced by GetCorrectPrice, and anything else is cast to StoreCrateData and uses
	/// its cost. The currency code chooses which balance to compare: for a 50 hard-currency item
	/// with 40 hard currency, the result is false. Any other currency code leaves the result false.
	/// </summary>
	private bool AffordCheck(StoreItemData data) {
		int cost = 0;
		if( data is StoreCardData ) {
			cost = ((StoreCardData) data).GetCorrectPrice();
		}
		else {
			cost = ((StoreCrateData)data).cost;
		}

		bool afford = false;
		switch( data.currencyCode ) {
			case CurrencyType.HardCurrency:
				afford = GlobalAppData.instance.playerProfile.hardCurrency >= cost;
				break;
			case CurrencyType.SoftCurrency:
				afford = GlobalAppData.instance.playerProfile.softCurrency >= cost;
				break;
			case CurrencyType.ClanCurrency:
				afford = ClanData.Current.clanCurrency >= cost;
				break;
		}
		return afford;
	}

	/// <summary>
	/// Closes the confirmation and overlay whatever the outcome.
	/// </summary>
	private void CardPurchaseCallback(bool bSuccess, ClanStoreTransaction transaction) {
		this.purchaseConfirmPopup.ClosePopup();
		ClanCityUIHandler.instance.ToggleOverlay(false);
		if( bSuccess ) {
			this.storeData = transaction.newStoreData;

			// update items
			if( this.purchasedCard >= 0 ) {
				ProfileData profile = GlobalAppData.instance.playerProfile;
				// The balances returned by the server overwrite the local profile values.
				profile.softCurrency = transaction.newBalance.sc;
				profile.hardCurrency = transaction.newBalance.hc;
				if( transaction.updatedCardCollection != null ) {
					foreach( KeyValuePair<string, CardCollectionInfo> pair in transaction.updatedCardCollection ) {
						profile.cardCollection[pair.Key] = pair.Value;
					}
				}
				// Assumes the new store data lists cards in the same order as the existing
				// handlers, because the old index is reused.
				this.storeData.cards[this.purchasedCard].number = this.purchasedCard;
				this.storeData.cards[this.purchasedCard].currentCost = this.storeData.cards[this.purchasedCard].GetCorrectPrice();
				this.refreshCardhandler(this.storeCardHandlers[this.purchasedCard], this.storeData.cards[this.purchasedCard], this.purchasedCard);
				// Reopens the confirmation popup on the same card with its recomputed price.
				this.PurchaseCard(this.storeData.cards[this.purchasedCard]);
				AchievementDataCollectorHandler.Instance.UpdateProfileSpecificDataForAchievements(true);
				UIManager.instance.ReInitialiseDeckScreen();
				ClanCityUIHandler.instance.UpdateHeader(false);									
				this.sendAnalyticsData(transaction);
			}
		}
		else {
			this.ShowErrorMessage("Err_header", "unableToCompleteStorePurchase", null);
		}
	}

	private void CratePurchaseCallback(bool bSuccess, ClanStoreTransaction transaction) {
		this.purchaseConfirmPopup.ClosePopup();
		ClanCityUIHandler.instance.ToggleOverlay(false);
		if( bSuccess ) {
			// The crate entry, deck screen, header and analytics are updated only when lucky box
			// info came back, and only after the lucky box sequence ends.
			this.storeData = transaction.newStoreData;
			//open lucky box
			if( transaction.lbInfo != null ) {
				//Handle lb openings

				this.OpenLuckyBox(transaction.lbInfo, () => {
					this.refreshCrate(this.storeData.crates.FirstOrDefault((StoreCrateData c) => { return c.id == purchasedCrate; }));
					UIManager.instance.ReInitialiseDeckScreen();
					ClanCityUIHandler.instance.UpdateHeader(false);
					this.sendAnalyticsData(transaction);
				});
			}
		}
		else {
			this.ShowErrorMessage("Err_header", "unableToCompleteStorePurchase", null);
		}
	}



	// ANALYTICS
	private void sendAnalyticsData(ClanStoreTransaction transaction) {
		string currencyCode = "undefined";
		int amount = 0;
		if( transaction.cost.hc > 0 ) {
			currencyCode = "hc";
			amount = transaction.cost.hc;
		}
		else if( transaction.cost.sc > 0 ) {
			currencyCode = "sc";
			amount = transaction.cost.sc;
		}
		BackendManager.Instance.SendTransactionData(currencyCode, amount, "ClanShop: " + transaction.itemID);
	}

	private void ShowErrorMessage(string headerID, string bodyID, Action<bool> callback = null) {
		PopupData data;
		data = new PopupData();
		// The error popup has no cancel option, and nothing is shown if GlobalAppData.instance is
		// null.
		data.bCancel = false;
		data.headerText = StringUtility.GetLocalizedString(headerID);
		data.bodyText = StringUtility.GetLocalizedString(bodyID);
		data.callback = null;

		if( GlobalAppData.instance != null ) {
			GlobalAppData.instance.ShowPopup(data);
		}
	}


	public void ClosePopup() {
		// Stops the restock countdown, the reloading timer and any pending reload.
		this.CancelInvoke();
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Server response for a clan store purchase: what was paid, the new balances, the replacement
	/// store data, optional lucky box info and changed card collection entries.
	/// </summary>
	public class ClanStoreTransaction {
		public CurrencyBalance cost;
		public CurrencyBalance newBalance;
		public ClanStoreData newStoreData;
		public luckyBoxInfo lbInfo;
		public Dictionary<string, CardCollectionInfo> updatedCardCollection;
		public string itemID;
	}


	/// <summary>
	/// Makes IntroScene the active scene while the lucky box is shown, then reloads the user data.
	/// Only on success is the profile stored and ClanCityScene made active again, but callback runs
	/// in both cases.
	/// </summary>
	public void OpenLuckyBox(luckyBoxInfo lb, Action callback) {

		var sceneForSetActive = UnityEngine.SceneManagement.SceneManager.GetSceneByName("IntroScene");
		UnityEngine.SceneManagement.SceneManager.SetActiveScene(sceneForSetActive);

		LuckyBoxProvider.Instance.ShowLuckyBoxAsync(lb, () => {
			BackendManager.Instance.GetUserData((bool success, ProfileData profile) => {
				GlobalAppData global = GlobalAppData.instance;
				if( success ) {
					global.playerProfile = profile;
					var sceneForSetActive2 = UnityEngine.SceneManagement.SceneManager.GetSceneByName("ClanCityScene");
					UnityEngine.SceneManagement.SceneManager.SetActiveScene(sceneForSetActive2);
				}
				callback();
			});
		});
	}

}
