/*
 * Runs a Unity store screen that loads store data and turns it into scrolling lists of cards,
 * crates, currency bundles, soft-currency bundles and special offers, each built from a prefab and
 * wired to a purchase method. Initialise first fetches the already bought special offers, then
 * requests store data, and StoreDataCallback rebuilds every list through PopulateCardScroller.
 * Purchases go through a confirmation popup or a platform in-app purchase, check the player's
 * balance against the price, call the backend, and in their callbacks show a lucky box, reload the
 * player profile and refresh the header or rebuild the store. A static isRunningIAP flag stops a
 * second in-app or offer purchase from starting in the guarded entry points until a callback
 * clears it. A coroutine polls the backend's store bundle ID every second and calls Initialise
 * again when it differs from the last loaded one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreScreenHandler : ScreenHandlerBase
{
	#region Data	
	/// <summary>
	/// Last store data from StoreDataCallback or CardPurchaseCallback; PopulateCardScroller returns
	/// early while it is null, and card indices in purchasedCard refer to its cards list.
	/// </summary>
	private StoreData data;
	#endregion

	#region ScrollingStuff	
	[SerializeField] private GameObject loadingOverlay;
	[SerializeField] private ScrollRect storeScroller;
	[SerializeField] private Transform cardStoreContent;
	[SerializeField] private Transform chestStoreContent;
	[SerializeField] private Transform IAPStoreContent;
	[SerializeField] private Transform softCurrencyStoreContent;
	[SerializeField] private Transform cardOffersContent;
	[SerializeField] private GameObject[] cardOfferObjects;

	[SerializeField] private StoreCardHandler UnitCardPrefab;
	/// <summary>
	/// One handler per entry of data.cards at the same index, so CardPurchaseCallback can use
	/// purchasedCard to index both.
	/// </summary>
	private StoreCardHandler[] storeCardHandlers;
	#endregion
	
	[SerializeField] private PurchaseConfirmationHandler purchaseConfirmPopup;
	[SerializeField] private Text remainingTimeTF;
	[SerializeField] private Text remainingCardOffersTimeTF;
	[SerializeField] private GameObject specialOffersHeader;
	
	[SerializeField] private Transform specialOfferRoot;
	[SerializeField] private GameObject specialOfferBorder;
	[SerializeField] private FirstTimeBuyerPackHandler specialOfferPrefab;
	[SerializeField] private FirstTimeBuyerPackHandler specialBoxOfferPrefab;

	private Coroutine crScheduler;
	/// <summary>
	/// These three hold the one purchase in flight between starting it and its asynchronous
	/// callback, which reads and then clears them.
	/// </summary>
	private currencyBundleData currentOfferData;
	private specialOfferData currentSpecialOfferData;
	private StoreCardData currentStoreCardData;
	
	[SerializeField]
	LocalisationEntry errorMessageHeader;
	[SerializeField]
	LocalisationEntry errorMessageStoreLoad;
	[SerializeField]
	LocalisationEntry errorMessagePurchaseFail;
	[SerializeField]
	LocalisationEntry errorMessageNotEnoughCurrency;


	/// <summary>
	/// Static, so every instance shares it; set before an in-app or special-offer purchase starts
	/// and reset by the matching callbacks.
	/// </summary>
	private static bool isRunningIAP = false;

	public static bool IsRunningIAP
	{
		get { return isRunningIAP; }
	}

	/// <summary>
	/// Set when the special offers include an "ftb" entry and read by
	/// AddCurrencyBundlesToScrollingList; nothing here sets it back to false.
	/// </summary>
	bool ftbReactivated = false;
	/// <summary>
	/// Counts offers placed under specialOfferRoot, both first-time-buyer packs and pack or box
	/// offers; zero hides that root, its border and header.
	/// </summary>
	int packOfferCounter = 0;
	/// <summary>
	/// Stays -1 until a load succeeds, so each scheduler tick that sees a different backend bundle
	/// ID calls Initialise again.
	/// </summary>
	private int lastStoreBundleID = -1;

	/// <summary>
	/// Index into data.cards of the card whose popup PurchaseCard opened, or -1 after
	/// PurchaseCards; increaseCardPurchasedAmount and CardPurchaseCallback index with it.
	/// </summary>
	private int purchasedCard = -1;

	#region overHead
	/// <summary>
	/// Starts the one-second bundle-ID poll only when no coroutine handle is stored.
	/// </summary>
	void OnEnable()
	{
		if(crScheduler == null)
			crScheduler = StartCoroutine(RunScheduler(1));
	}

	void OnDisable()
	{
		if(crScheduler != null)
			StopCoroutine (crScheduler);
	}

	/// <summary>
	/// Stops both the poll and the repeating countdown so neither runs on a destroyed screen.
	/// </summary>
	void OnDestroy()
	{
		if(crScheduler != null)
			StopCoroutine (crScheduler);

		CancelInvoke("getTimeUntilCardStoreReset");
	}

	/// <summary>
	/// Shows the loading overlay, then asks for bought special offers before the store data so
	/// PopulateCardScroller can skip them; the store data is requested on both success and error,
	/// so a failed lookup still loads the store.
	/// </summary>
	public override void Initialise ()
	{
		base.Initialise ();

		loadingOverlay.SetActive (true);

		BackendManager.Instance.GetAlreadyBoughtSpecialOffers(()=>
        	{
           		Debug.Log("Successfully received bought special offers info.");
				GlobalAppData.instance.RequestStoreData(StoreDataCallback);
			},() =>
			{
				Debug.LogError("Error while receiving bought special offers info.");
				GlobalAppData.instance.RequestStoreData(StoreDataCallback);
			}
		);
	}

	/// <summary>
	/// Unity's overloaded equality makes this null check true for a destroyed component, so a late
	/// callback does nothing.
	/// </summary>
	void StoreDataCallback(bool bSuccess, StoreData data)
	{
		if (this == null) 
		{
			Debug.LogWarning("Couldnt Init Store");
			return;
		}
		if (bSuccess) 
		{
			this.data = data;
			OnScreenActivate ();
			// Recording the loaded bundle ID stops RunScheduler from calling Initialise again
			// until the backend reports a new one.
			lastStoreBundleID = GlobalAppData.instance.GetBackendManager ().GetStoreBundleID ();
			if (GlobalAppData.instance.playerProfile.firstTimeBuyerToken > 0) {
				// A pending first-time-buyer token is granted by calling the in-app success path
				// directly, which opens the first-time-buyer lucky box.
				iapPurchaseCallback (true, 0, string.Empty);
			}
			// Cancelling first keeps repeated loads from stacking several one-second countdown
			// invokes.
			CancelInvoke("getTimeUntilCardStoreReset");
			InvokeRepeating("getTimeUntilCardStoreReset", 1,1);
		} 
		else 
		{
			ShowErrorMessage(errorMessageHeader.localisedString,errorMessageStoreLoad.localisedString);
		}
	}



	/// <summary>
	/// Writes the remaining-day countdown to the card store timer; invoked each second once the
	/// store has loaded.
	/// </summary>
	public void getTimeUntilCardStoreReset(){
		if(GlobalAppData.instance){
			remainingTimeTF.text = GlobalAppData.instance.GetRemainingDayTimeString();
		}
	}


	#endregion

	#region Populating

	/// <summary>
	/// Rebuilds all lists; a pending scroll request is consumed and run at 0.49 s, just before
	/// ShowUI hides the overlay at 0.5 s.
	/// </summary>
	public override void OnScreenActivate ()
	{
		base.OnScreenActivate ();
		PopulateCardScroller ();
		if (GlobalAppData.instance.bScrollToCurrency)
		{
			GlobalAppData.instance.bScrollToCurrency = false;
			Invoke ("ScrollToCurrencyBundle", 0.49f);
		}
	}

	/// <summary>
	/// Loops for the lifetime of the coroutine, comparing the backend's current store bundle ID
	/// with the last loaded one every interval seconds.
	/// </summary>
	IEnumerator RunScheduler(float interval)
	{
		while (true)
		{
			if (GlobalAppData.instance != null)
			{
				int iStoreBundleID = GlobalAppData.instance.GetBackendManager().GetStoreBundleID();
				if (lastStoreBundleID != iStoreBundleID)
				{
					Initialise();
				}
			}
			yield return new WaitForSeconds(interval);
		}
	}

	/// <summary>
	/// Retries the store data request only when the popup is confirmed.
	/// </summary>
	void ErrorLoadingStoreCallback(bool bConfirm)
	{
		if(bConfirm)
		{
			GlobalAppData.instance.RequestStoreData(StoreDataCallback);
		}
	}
	#endregion
	
	#region Card Scroller

	/// <summary>
	/// Order matters: packOfferCounter is reset before the currency bundles run because
	/// first-time-buyer packs add to it, and the offer roots are cleared here since both the bundle
	/// pass and the offer loop fill specialOfferRoot.
	/// </summary>
	void PopulateCardScroller()
	{
		if (loadingOverlay == null) 
		{
			Debug.LogWarning("Couldnt PopulateCardScroller");
			return;
		}

		loadingOverlay.SetActive (true);

		// Returning here leaves the loading overlay on, since ShowUI is never scheduled.
		if (data == null)
		{
			Debug.LogError ("Data not loaded yet");
			return;
		}

		ClearRoot(cardOffersContent);
		ClearRoot(specialOfferRoot);

		packOfferCounter = 0;

		AddCardsToScrollingList();
		AddCratesToScrollingList();
		AddCurrencyBundlesToScrollingList ();
		AddSoftCurrencyBundlesToScrollingList();

		// Offers whose uniqueID is in the bought set are skipped; the set is filled by
		// Initialise's backend call and by spofPurchaseCallback.
		foreach(specialOfferData om in data.specialOffers)
		{
			if(GlobalAppData.instance.BoughtSpecialOffers.Contains(om.uniqueID))	
				continue;
	
			// "card" offers go to the card-offers row; "box" offers open an info popup through
			// SpecialBoxOfferInfo, while "pack" and "cardPack" buy directly through
			// PurchaseSpecialOffer.
			if(om.type == "card")
			{
				AddNewCardOffer(om);
			}
			if(om.type == "pack" || om.type == "cardPack" || om.type == "box")
			{
				if(om.type == "box"){
					FirstTimeBuyerPackHandler spoc = Instantiate (specialBoxOfferPrefab);
					spoc.gameObject.transform.SetParent (specialOfferRoot, false);
					spoc.Initialise(om, SpecialBoxOfferInfo);
				}else{
					FirstTimeBuyerPackHandler spof = Instantiate (specialOfferPrefab);
					spof.gameObject.transform.SetParent (specialOfferRoot, false);
					spof.Initialise(om, PurchaseSpecialOffer);
				}
				packOfferCounter++;
			}
			// The "ftb" flag is read in AddCurrencyBundlesToScrollingList, which ran earlier in
			// this pass, so it takes effect on the next rebuild.
			if(om.type == "ftb"){
				ftbReactivated= true;
			}
		}

		specialOfferRoot.gameObject.SetActive( packOfferCounter > 0);
		specialOfferBorder.gameObject.SetActive( packOfferCounter > 0);
		if (specialOffersHeader != null) {
			specialOffersHeader.SetActive( packOfferCounter > 0);
		}

		// The card-offer section objects are shown only while cardOffersContent has children.
		foreach (GameObject go in cardOfferObjects)
			go.SetActive(cardOffersContent.childCount > 0);   

		Invoke ("ShowUI", 0.5f);
	}

	void ShowUI(){
		loadingOverlay.SetActive (false);
	}
		
	/// <summary>
	/// Destroys children from last to first; a root with no children is left untouched.
	/// </summary>
	void ClearRoot(Transform root)
	{
		int childCount = root.childCount;
		if(childCount > 0)
		{
			for(int i= childCount -1 ; i >= 0; --i)
			{
				GameObject.Destroy(root.GetChild(i).gameObject);
			}
		}
	}

	#region IAP Packs
	/// <summary>
	/// Builds one handler per card at matching indices; refreshCardhandler sets the index and
	/// current price before the item is parented.
	/// </summary>
	void AddCardsToScrollingList()
	{
		ClearRoot(cardStoreContent);
		storeCardHandlers=new StoreCardHandler[data.cards.Count];
		for (int i = 0; i < data.cards.Count; ++i)
		{
			storeCardHandlers[i] = Instantiate (UnitCardPrefab);
			refreshCardhandler(storeCardHandlers[i],data.cards[i],i);
			storeCardHandlers[i].gameObject.transform.SetParent (cardStoreContent, false);
		}
	}

	/// <summary>
	/// Each crate uses the same card prefab and buys through PurchaseCrate.
	/// </summary>
	void AddCratesToScrollingList()
	{
		ClearRoot(chestStoreContent);
		foreach (StoreCrateData crate in data.crates) 
		{
			StoreCardHandler storeItem = Instantiate (UnitCardPrefab);
			storeItem.Initialise (crate, PurchaseCrate);
			storeItem.gameObject.transform.SetParent (chestStoreContent, false);
		}
	}

	/// <summary>
	/// Bundles with segment "ftb" become first-time-buyer packs under specialOfferRoot, "nor"
	/// bundles go to the normal list, and any other segment is skipped.
	/// </summary>
	void AddCurrencyBundlesToScrollingList()
	{
		ClearRoot(IAPStoreContent);
		foreach (currencyBundleData currencyBundle in data.currencyBundles) 
		{
			if (currencyBundle.userSegment == "ftb") {
				// Shown if the player has not bought the pack and ftbUntil is still in the future,
				// or whenever the "ftb" offer flag is set.
				if ((!GlobalAppData.instance.playerProfile.hasBoughtFirstTimeBuyerPackage 
					&& TimeHelper.TimeIsInFuture(TimeHelper.ParseStringToTime(GlobalAppData.instance.playerProfile.ftbUntil)))
					|| ftbReactivated) {
					FirstTimeBuyerPackHandler ftbPack = Instantiate (specialOfferPrefab);
					ftbPack.gameObject.transform.SetParent (specialOfferRoot, false);
					ftbPack.Initialise (currencyBundle, PurchaseSpecialOffer);
					packOfferCounter++;
					UIManager.instance.setStoreHighlight (true);
				}
			} else if (currencyBundle.userSegment == "nor") {
				StoreCardHandler storeItem = Instantiate (UnitCardPrefab);
				storeItem.Initialise (currencyBundle, PurchaseBundle);
				storeItem.gameObject.transform.SetParent (IAPStoreContent, false);
			}
		}
	}

	/// <summary>
	/// Soft-currency bundles are bought with hard currency through PurchaseSoftCurrencyBundle.
	/// </summary>
	void AddSoftCurrencyBundlesToScrollingList()
	{
		ClearRoot(softCurrencyStoreContent);
		foreach (softCurrencyBundleData bundle in data.softCurrencyBundles) 
		{
			StoreCardHandler storeItem = Instantiate (UnitCardPrefab);
			storeItem.Initialise (bundle, this.PurchaseSoftCurrencyBundle);
			storeItem.gameObject.transform.SetParent (softCurrencyStoreContent, false);
		}
	}

	/// <summary>
	/// Wraps a "card" special offer as a single-purchase store card; a non-empty offerID makes
	/// PurchaseCardsConfirm take the special-offer branch.
	/// </summary>
	void AddNewCardOffer(specialOfferData offer)
	{
		StoreCardData card = new StoreCardData ();
		// A positive hard-currency price wins; otherwise the soft-currency price is used, even
		// when it is zero.
		if (offer.priceHC > 0) {
			// The price is stored as a SecuredInt in currentCost and the same value copied back to
			// the plain cost field.
			card.cost = (int)(card.currentCost = (SecuredInt)offer.priceHC);
			card.currencyCode = CurrencyType.HardCurrency;
		} else {
			card.cost = (int)(card.currentCost = (SecuredInt)offer.priceSC);
			card.currencyCode = CurrencyType.SoftCurrency;
		}
		card.id = offer.id;
		card.amount = offer.amount;
		card.maxPurchaseAmount = 1;
		card.offerID = offer.uniqueID;

		StoreCardHandler storeItem = Instantiate (UnitCardPrefab);
		storeItem.gameObject.transform.SetParent (cardOffersContent, false);
		storeItem.Initialise (card, PurchaseCardOffer);
		UIManager.instance.setStoreHighlight (true);

		// Each card offer overwrites this text, so the end time shown is that of the last card
		// offer added.
		remainingCardOffersTimeTF.text = getRemainingOfferTimeString(offer);
	}

	/// <summary>
	/// Builds the localised "endsIn" text, a space, then the remaining time until the offer's end
	/// date.
	/// </summary>
	private string getRemainingOfferTimeString(specialOfferData offer){
		string time = TimeHelper.GetRemainingTimeString(offer.getEndDate());
		string returnString = StringUtility.GetLocalizedString ("endsIn") + " ";
		returnString += time;
		return returnString;
	}
		
	/// <summary>
	/// Stores the list index on the card and recomputes its price from the purchase count before
	/// binding PurchaseCard.
	/// </summary>
	void refreshCardhandler(StoreCardHandler storeCardHandler, StoreCardData storeCardData, int storeNumber)
	{
		storeCardData.number = storeNumber;
		storeCardData.currentCost = (SecuredInt)getCurrentPrize (storeCardData);
		storeCardHandler.Initialise (storeCardData, PurchaseCard);
	}

	/// <summary>
	/// A vertical normalized position of 0 is the bottom end of the ScrollRect; forcing a canvas
	/// update applies it at once.
	/// </summary>
	void ScrollToCurrencyBundle()
	{
		storeScroller.verticalNormalizedPosition = 0;
		Canvas.ForceUpdateCanvases ();
	}
	#endregion

	#endregion

	#region IAP
	/// <summary>
	/// Dictionary indexers throw if the offer or reward ID is missing; here soft currency takes
	/// priority over hard currency, and an offer with neither price logs an error and opens no
	/// popup.
	/// </summary>
	void SpecialBoxOfferInfo(IUniqueId offer)
	{
		specialOfferData offerData = GlobalAppData.instance.specialOfferDataDictionary [offer.uniqueID];
		rewardData reward = GlobalAppData.instance.rewardDictionary [offerData.id];
		StoreItemData box = BackendManager.Instance.getCrateInfo (reward.itemID, 1);
		if (offerData.priceSC > 0) {
			box.cost = offerData.priceSC;
			box.currencyCode = CurrencyType.SoftCurrency;
		} else if (offerData.priceHC > 0) {
			box.cost = offerData.priceHC;
			box.currencyCode = CurrencyType.HardCurrency;
		} else {
			Debug.LogError ("MISSING PRICE: " + offer.uniqueID);
			return;
		}
		purchaseConfirmPopup.Initialise (box,offer, PurchaseSpecialOffer);
	}

	/// <summary>
	/// Three cases: a special offer without pricePack is paid in game currency through
	/// BuySpecialOffer, one with pricePack runs a platform purchase of the matching currency
	/// bundle, and a currency bundle is bought as a first-time-buyer pack.
	/// </summary>
	void PurchaseSpecialOffer(IUniqueId offer)
	{
		if (isRunningIAP) 
		{
			return;
		}

		if (offer is specialOfferData) {
			currentSpecialOfferData = offer as specialOfferData;

			// Soft currency is checked first; the flag is only set once a balance check passes, so
			// a failed check never blocks later purchases.
			if (string.IsNullOrEmpty (currentSpecialOfferData.pricePack)) {
				if (currentSpecialOfferData.priceSC > 0) {
					if ((int)GlobalAppData.instance.playerProfile.softCurrency < currentSpecialOfferData.priceSC) {
						ShowErrorMessage (errorMessageHeader.localisedString, errorMessageNotEnoughCurrency.localisedString);
						return;
					}
				} else if (currentSpecialOfferData.priceHC > 0) {
					if ((int)GlobalAppData.instance.playerProfile.hardCurrency < currentSpecialOfferData.priceHC) {
						ShowErrorMessage (errorMessageHeader.localisedString, errorMessageNotEnoughCurrency.localisedString);
						return;
					}
				} else {
					Debug.LogError ("No Price found for : " + currentSpecialOfferData.uniqueID);
					return;
				}
				isRunningIAP = true;
				// Success goes to CardOfferSuccessCallback, which for "box" offers opens the
				// reward box; failure clears the flag and shows a purchase error.
				BackendManager.Instance.BuySpecialOffer(currentSpecialOfferData.uniqueID, CardOfferSuccessCallback, delegate
					{
						isRunningIAP = false;
						ShowErrorMessage(errorMessageHeader.localisedString, errorMessagePurchaseFail.localisedString);
					}
				);
			} else {
				// Finds the currency bundle whose currencyPackID equals the offer's pricePack; the
				// result is kept for spofPurchaseCallback and PackOfferButtonClicked.
				currentOfferData = GlobalAppData.instance.currencyBundles.Find (delegate(currencyBundleData x) {
					return x.currencyPackID == currentSpecialOfferData.pricePack;
				});
				IAPHelper.Instance.Purchase (currentOfferData.GetBundleID (), spofPurchaseCallback);
				isRunningIAP = true;
			}
		} else if (offer is currencyBundleData) {
			isRunningIAP = true;
			currencyBundleData bundle = offer as currencyBundleData;
			IAPHelper.Instance.Purchase (bundle.GetBundleID (), iapPurchaseCallback);
		} else {
			Debug.LogWarning ("PARAMETER INTO PURCHASE SPECIAL OFFER FUNCTION IS NOT  SPECIAL OFFER DATA");
		}
	}
		
	
	/// <summary>
	/// The offer id is split on ':' and needs at least three parts; for id "a:b:c" at arena level 3
	/// the keys tried are "a3" for a loot box, "b3" and "b" for soft currency and "c" for hard
	/// currency.
	/// </summary>
	void spofPurchaseCallback(bool bSuccess, int hcAmount, string result)
	{
		if (bSuccess) 
		{
			string[] ids = currentSpecialOfferData.id.Split (':');
			bool showBox = false;

			if (GlobalAppData.instance.rewardDictionary.ContainsKey (ids [0] + GlobalAppData.instance.getArenaLevel ())) {
				showBox = true;
				rewardData reward_0 = GlobalAppData.instance.rewardDictionary [ids [0] + GlobalAppData.instance.getArenaLevel ()];
				LuckyBoxProvider.Instance.OpenLuckyBox (BackendManager.Instance, LuckyBox.SlotType.Loot, reward_0.itemID, 0, 0, showFirstTimeBuyerBox);
			}

			if (GlobalAppData.instance.rewardDictionary.ContainsKey (ids [1] + GlobalAppData.instance.getArenaLevel ())) {
				rewardData reward_1 = GlobalAppData.instance.rewardDictionary [ids [1] + GlobalAppData.instance.getArenaLevel ()];
				BackendManager.Instance.AddCurrency (CurrencyType.SoftCurrency, reward_1.amount);
			}

			if (GlobalAppData.instance.rewardDictionary.ContainsKey (ids [1])) {
				rewardData reward_1 = GlobalAppData.instance.rewardDictionary [ids [1]];
				BackendManager.Instance.AddCurrency (CurrencyType.SoftCurrency, reward_1.amount);
			}

			if (GlobalAppData.instance.rewardDictionary.ContainsKey (ids [2])) {
				rewardData reward_2 = GlobalAppData.instance.rewardDictionary [ids [2]];
				BackendManager.Instance.AddCurrency (CurrencyType.HardCurrency, reward_2.amount);
			}
			// Records the purchase with the backend and marks it bought locally so the next
			// rebuild hides the offer.
			BackendManager.Instance.BuySpecialOffer(currentSpecialOfferData.uniqueID, PackOfferSuccessCallback, PackOfferFailedCallback);
			GlobalAppData.instance.BoughtSpecialOffers.Add (currentSpecialOfferData.uniqueID);
			// When a box opens, showFirstTimeBuyerBox rebuilds the screen after it closes, so the
			// rebuild here runs only without a box.
			if (!showBox)
				OnScreenActivate ();
		}
		// Purchase state and the flag are cleared whether or not the platform purchase succeeded.
		currentSpecialOfferData = null;
		currentOfferData = null;
		isRunningIAP = false;
	}

	/// <summary>
	/// Opens the first-time-buyer box whose ID is "lbi_ftb_" plus the arena level, e.g. "lbi_ftb_2"
	/// at level 2; also called by StoreDataCallback to grant a pending token.
	/// </summary>
	void iapPurchaseCallback(bool bSuccess, int hcAmount, string result)
	{
		if (bSuccess) 
		{
			LuckyBoxProvider.Instance.OpenLuckyBox (BackendManager.Instance, LuckyBox.SlotType.FirstTimeBuyer, "lbi_ftb_" + GlobalAppData.instance.getArenaLevel ().ToString (),0, 0, showFirstTimeBuyerBox);
		}
		isRunningIAP = false;
	}

	/// <summary>
	/// Normal hard-currency bundle purchase through the platform store; the flag is cleared in
	/// BundlePurchaseCallback.
	/// </summary>
	void PurchaseBundle(currencyBundleData bundle)
	{
		if (isRunningIAP) 
		{
			return;
		}
		isRunningIAP = true;
		IAPHelper.Instance.Purchase (bundle.GetBundleID (), BundlePurchaseCallback);		
	}
	#endregion

	#region SC Bundle
	/// <summary>
	/// Wraps the bundle in crate data so the confirmation popup shows its hard-currency price and
	/// an icon keyed by uniqueID; confirming calls SoftCurrencyConfirmCallback.
	/// </summary>
	void PurchaseSoftCurrencyBundle(softCurrencyBundleData bundle)
	{
		StoreCrateData crate = new StoreCrateData();
		crate.cost = bundle.priceHC;
		crate.currencyCode = CurrencyType.HardCurrency;
		crate.id = bundle.uniqueID;
		crate.iconId = bundle.uniqueID;

		purchaseConfirmPopup.Initialise(crate, bundle, SoftCurrencyConfirmCallback);

	}

	void SoftCurrencyConfirmCallback(softCurrencyBundleData bundle)
	{
		// UI interaction is turned off only after the balance check, and
		// SoftCurrencyBundlePurchaseCallback turns it back on.
		if ((int)GlobalAppData.instance.playerProfile.hardCurrency < bundle.priceHC) {
			ShowErrorMessage (errorMessageHeader.localisedString, errorMessageNotEnoughCurrency.localisedString);
			return;
		}
		UIManager.instance.SetUIInteractionState (false);
		GlobalAppData.instance.PurchaseCurrencyBundlePack (bundle.uniqueID, SoftCurrencyBundlePurchaseCallback);
	}

	/// <summary>
	/// The result dictionary must hold "success"; its absence or a false value shows a purchase
	/// error.
	/// </summary>
	void SoftCurrencyBundlePurchaseCallback(Stratosphere.CloudCodeResult result)
	{

		UIManager.instance.SetUIInteractionState (true);
		if (result.result.ContainsKey ("success")) {
			bool success = System.Convert.ToBoolean (result.result ["success"]);
			if (success) 
			{
				// The coin box is shown only when both "amount" and "priceHC" are present; a value
				// TryParse cannot read stays 0.
				if (result.result.ContainsKey ("amount") && result.result.ContainsKey("priceHC")) 
				{
					int amount = 0;
					int priceHC = 0;
					int.TryParse (result.result ["amount"].ToString (), out amount);
					int.TryParse (result.result ["priceHC"].ToString (), out priceHC);
					luckyBoxInfo boxInfo = new luckyBoxInfo ();
					boxInfo.sc = amount;
					boxInfo.hc = 0;
					boxInfo.luckyBoxName = "coin_box";
					boxInfo.luckyBoxID = "lbi_10_1";
					boxInfo.cards = new luckyBoxCardInfo[0];
					boxInfo.slotType = LuckyBox.SlotType.Loot;

					LuckyBoxProvider.Instance.HideUIDelegate = delegate {
						UIManager.instance.SetCameraActivationState (false);
					};

					LuckyBoxProvider.Instance.ShowUIDelegate = delegate {
						UIManager.instance.SetCameraActivationState (true);
						UIManager.instance.SetUIInteractionState (true);
					};

					LuckyBoxProvider.Instance.ShowLuckyBoxAsync (boxInfo, delegate {});
					BackendManager.Instance.SendTransactionData ("hc", priceHC, "SC BUNDLE: "+amount, 0);
				}
				// The profile is reloaded after any successful purchase so the header shows the
				// server's balances.
				GlobalAppData.instance.GetBackendManager ().GetUserData (delegate(bool userDataSuccess, ProfileData profile) {
					if (userDataSuccess){
						GlobalAppData.instance.playerProfile = profile;
						UIManager.instance.RefreshHeader ();
					}
				});
			} 
			else 
			{
				ShowErrorMessage (errorMessageHeader.localisedString, errorMessagePurchaseFail.localisedString);
			}
		} 
		else 
		{
			ShowErrorMessage(errorMessageHeader.localisedString,errorMessagePurchaseFail.localisedString);
		}
	}
		
	/// <summary>
	/// Shows the bought hard-currency amount as a credit box, and after it closes reloads the
	/// profile and updates the header with that amount.
	/// </summary>
	void BundlePurchaseCallback(bool bSuccess, int hcAmount, string result)
	{
		if (bSuccess) 
		{
			luckyBoxInfo boxInfo = new luckyBoxInfo ();
			boxInfo.sc = 0;
			boxInfo.hc = hcAmount;
			boxInfo.luckyBoxName = "credit_box";
			boxInfo.luckyBoxID = "lbi_10_1";
			boxInfo.cards = new luckyBoxCardInfo[0];
			boxInfo.slotType = LuckyBox.SlotType.Credit;
            
			LuckyBoxProvider.Instance.HideUIDelegate = delegate{
				UIManager.instance.SetCameraActivationState(false);
			};

			LuckyBoxProvider.Instance.ShowUIDelegate = delegate{
				UIManager.instance.SetCameraActivationState(true);
			};


			LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxInfo, delegate 
			{            
                GlobalAppData.instance.GetBackendManager().GetUserData(delegate(bool success,ProfileData profile) 
                {
                    GlobalAppData myGlobalAppData = GlobalAppData.instance;
                    if (success) 
                    {
                        myGlobalAppData.playerProfile = profile;
                        UIManager.instance.UpdateHeaderHC((int)hcAmount);                     
                    }
					Debug.Log ("[SSLog] UpdateHeaderHC after IAP");
                });
            });
		}
		// The flag is cleared right away, not after the box closes, and on failure as well.
		isRunningIAP = false;
	}

	/// <summary>
	/// Called after the pack is recorded; refreshes the profile and reloads the store through
	/// LuckBoxDisplayCallback.
	/// </summary>
	void PackOfferSuccessCallback()
	{
		LuckBoxDisplayCallback ();
		UnityEngine.Debug.Log ("Pack was succuessfully added to the special offer list");
	}

	void PackOfferFailedCallback()
	{
		UnityEngine.Debug.LogError ("Failed to add pack to the special offers");
	}

	/// <summary>
	/// A null box is ignored; after the box closes the profile is reloaded, and on success the deck
	/// screen and store are rebuilt and both header currencies updated.
	/// </summary>
	void showFirstTimeBuyerBox(luckyBoxInfo boxInfo)
	{
		if(boxInfo == null){
			return;
		}
		LuckyBoxProvider.Instance.HideUIDelegate = delegate{
			UIManager.instance.SetCameraActivationState(false);
		};
			 
		LuckyBoxProvider.Instance.ShowUIDelegate = delegate{
			UIManager.instance.SetCameraActivationState(true);
		};

		LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxInfo, delegate 
			{
				GlobalAppData.instance.GetBackendManager().GetUserData(delegate(bool success,ProfileData profile) 
					{
						GlobalAppData myGlobalAppData = GlobalAppData.instance;
						if (success) 
						{
							myGlobalAppData.playerProfile = profile;
							UIManager.instance.ReInitialiseDeckScreen(false);
							OnScreenActivate ();
							UIManager.instance.UpdateHeaderHC((int)myGlobalAppData.playerProfile.hardCurrency);
							UIManager.instance.UpdateHeaderSC((int)myGlobalAppData.playerProfile.softCurrency);
						}
						Debug.Log ("[SSLog] UpdateHeaderHC after IAP");
					});
			});
	}

	/// <summary>
	/// Buys the currency bundle last matched in PurchaseSpecialOffer; it is null after
	/// spofPurchaseCallback clears it.
	/// </summary>
	public void PackOfferButtonClicked()
	{
		if (isRunningIAP) 
		{
			return;
		}
		PurchaseBundle(currentOfferData);
	}
	#endregion

	#region Cards
	/// <summary>
	/// Price rises linearly with purchases: cost + factor × cost × bought, rounded half up; cost
	/// 100, factor 0.5 and 2 bought give 200. It also updates remainingCards, purchaseAmount and
	/// costForRemainingCards on the card.
	/// </summary>
	private int getCurrentPrize(StoreCardData storeItem)
	{
		float returnPrize = 0;
		int numberBought = 0;
		if (StoreStatus.Current.cardPurchases != null) {
			if (StoreStatus.Current.cardPurchases.ContainsKey (storeItem.id)) {
				numberBought = StoreStatus.Current.cardPurchases [storeItem.id];
			}
		}
		returnPrize = storeItem.cost + GlobalAppData.instance.globalVariableDictionary.cardPrizeIncreaseFaktor () 
			* storeItem.cost * numberBought;
		storeItem.remainingCards = storeItem.maxPurchaseAmount -  numberBought;
		storeItem.purchaseAmount = numberBought;
		getPrizeForRemainingCards (storeItem);
		return (int)(returnPrize +0.5f);
	}

	/// <summary>
	/// Sums the price of each card still buyable, from purchaseAmount to maxPurchaseAmount − 1;
	/// cost 100, factor 0.5, 2 bought, max 4 gives 200 + 250 = 450.
	/// </summary>
	private int getPrizeForRemainingCards(StoreCardData storeItem)
	{
		float returnPrize = 0;
		for (int i = storeItem.purchaseAmount; i < storeItem.maxPurchaseAmount; ++i) {
			returnPrize += storeItem.cost + GlobalAppData.instance.globalVariableDictionary.cardPrizeIncreaseFaktor () 
				* storeItem.cost * i;
		}
		storeItem.costForRemainingCards = (SecuredInt)(int)(returnPrize + 0.5f);
		return (int)(storeItem.costForRemainingCards);
	}

	/// <summary>
	/// Resets the popup before reopening it with the fresh price, and remembers the card index for
	/// increaseCardPurchasedAmount and CardPurchaseCallback.
	/// </summary>
	void PurchaseCard(StoreCardData storeItem)
	{
		storeItem.currentCost = (SecuredInt)getCurrentPrize (storeItem);
		purchaseConfirmPopup.PurchaseCompleteCallback(true);
		purchaseConfirmPopup.Initialise (storeItem, PurchaseCardsConfirm);
		purchasedCard = storeItem.number;
	}

	/// <summary>
	/// Setting -1 stops CardPurchaseCallback from reopening the popup for a card.
	/// </summary>
	void PurchaseCards(StoreCardData storeItem)
	{
		purchaseConfirmPopup.Initialise (storeItem, PurchaseCardsConfirm);
		purchasedCard = -1;
	}

	void PurchaseCardOffer(StoreCardData storeItem)
	{
		purchaseConfirmPopup.Initialise (storeItem, PurchaseCardsConfirm);
	}

	/// <summary>
	/// Order of checks: an offer card with enough of its currency is bought as a special offer,
	/// then a multiple buy of all remaining cards at costForRemainingCards, then a single card at
	/// currentCost, both in soft currency.
	/// </summary>
	void PurchaseCardsConfirm(StoreItemData item, bool multiple)
	{
		// Throws InvalidCastException if the popup passes anything other than a StoreCardData.
		StoreCardData storeItem = (StoreCardData)(object)item;

		if ((!string.IsNullOrEmpty (storeItem.offerID) && storeItem.currencyCode == CurrencyType.SoftCurrency && (int)GlobalAppData.instance.playerProfile.softCurrency >= storeItem.cost)
			|| (!string.IsNullOrEmpty (storeItem.offerID) && storeItem.currencyCode == CurrencyType.HardCurrency && (int)GlobalAppData.instance.playerProfile.hardCurrency >= storeItem.cost)) 
		{
			currentStoreCardData = storeItem;
			BackendManager.Instance.BuySpecialOffer (storeItem.offerID, CardOfferSuccessCallback, delegate {
				ShowErrorMessage (errorMessageHeader.localisedString, errorMessagePurchaseFail.localisedString);
			});
		}else if (multiple && (int)GlobalAppData.instance.playerProfile.softCurrency >= (int)storeItem.costForRemainingCards) 
		{
			UIManager.instance.ToggleScreenOverlay (true);
			GlobalAppData.instance.PurchaseStoreCards(storeItem, CardPurchaseCallback, storeItem.remainingCards);
		} 
		else if(!multiple && (int)GlobalAppData.instance.playerProfile.softCurrency >= (int)storeItem.currentCost) 
		{
			GlobalAppData.instance.PurchaseStoreCards(storeItem, CardPurchaseCallback, 1);
			// The local purchase count is raised right after the request, without waiting for
			// CardPurchaseCallback.
			increaseCardPurchasedAmount (storeItem);
		}
		else 
		{
			purchaseConfirmPopup.PurchaseCompleteCallback(false);
			ShowErrorMessage(errorMessageHeader.localisedString,errorMessageNotEnoughCurrency.localisedString);
		}
	}

	/// <summary>
	/// Creates the purchase map and entry on first use, adds one, then reprices data.cards at
	/// purchasedCard, which must be a valid index.
	/// </summary>
	void increaseCardPurchasedAmount(StoreCardData storeItem)
	{
		if (StoreStatus.Current.cardPurchases == null) {
			StoreStatus.Current.cardPurchases = new Dictionary<string, int> ();
		}
		if (!StoreStatus.Current.cardPurchases.ContainsKey (storeItem.id)) {
			StoreStatus.Current.cardPurchases.Add (storeItem.id, 0);
		}

		StoreStatus.Current.cardPurchases [storeItem.id] = (int)(new SecuredInt (StoreStatus.Current.cardPurchases [storeItem.id] +1));
		storeItem.currentCost = (SecuredInt)getCurrentPrize (data.cards [purchasedCard]);
	}

	/// <summary>
	/// Refreshes profile and store, closes the popup and rebuilds; then a pending "box" offer opens
	/// its reward box, or a pending card offer shows its cards, and the used field is cleared.
	/// </summary>
	void CardOfferSuccessCallback()
	{		
		LuckBoxDisplayCallback ();

		purchaseConfirmPopup.PurchaseCompleteCallback(true);
		purchaseConfirmPopup.gameObject.SetActive (false);
		PopulateCardScroller ();
		if (currentSpecialOfferData != null && currentSpecialOfferData.type.Equals ("box")) {
				rewardData reward = GlobalAppData.instance.rewardDictionary [currentSpecialOfferData.id];
				UnityEngine.Debug.Log(reward.itemID);
				LuckyBoxProvider.Instance.OpenLuckyBox (BackendManager.Instance, LuckyBox.SlotType.Loot, reward.itemID,0, 0, showFirstTimeBuyerBox);
				currentSpecialOfferData = null;
		
		} else if (currentStoreCardData != null) {
			rewardData rewardData = new rewardData ();
			rewardData.itemID = currentStoreCardData.id;
			rewardData.amount = currentStoreCardData.amount;
			LuckyBoxProvider.Instance.ShowBoxWithCards (rewardData, cardBoxShowenCallback);
			currentStoreCardData = null;
		} else {
			UnityEngine.Debug.LogWarning ("Unhandled CardOfferSuccessCallback");
		}

		isRunningIAP = false;
	}

	void cardBoxShowenCallback()
	{
		
	}

	/// <summary>
	/// Replaces the store data, and if a single card was being bought reopens its popup at the new
	/// price and refreshes its handler at the same index.
	/// </summary>
	void CardPurchaseCallback(bool bSuccess, StoreData data)
	{
		UIManager.instance.ToggleScreenOverlay (false);
		if (bSuccess) 
		{
			this.data = data;
			if (purchasedCard >= 0) 
			{
				data.cards [purchasedCard].number = purchasedCard;
				getCurrentPrize(data.cards [purchasedCard]);
				PurchaseCard (data.cards [purchasedCard]);
				refreshCardhandler(storeCardHandlers[purchasedCard],data.cards[purchasedCard],purchasedCard);
			}
			UIManager.instance.ReInitialiseDeckScreen (false);

		} 
		else 
		{
			ShowErrorMessage(errorMessageHeader.localisedString,errorMessagePurchaseFail.localisedString);
		}
	}
	#endregion

	#region Crates
	void PurchaseCrate(StoreCrateData crate)
	{
		purchaseConfirmPopup.Initialise(crate, PurchaseCrateConfirm);
	}

	/// <summary>
	/// Compares the player's balance in the crate's currency with its cost; any other currency
	/// counts as 0, so only a cost of 0 or less passes.
	/// </summary>
	bool HasEnoughCurrency(StoreCrateData crateData)
	{
		int currency = 0;
		ProfileData data = GlobalAppData.instance.playerProfile;
		switch (crateData.currencyCode) 
		{
		case CurrencyType.HardCurrency:
			currency = (int)data.hardCurrency;
			break;
		case CurrencyType.SoftCurrency:
			currency = (int)data.softCurrency;
			break;
		}
		return currency >= crateData.cost; 
	}

	/// <summary>
	/// Shows the screen overlay while the crate purchase runs; CratePurchaseCallback hides it.
	/// </summary>
	void PurchaseCrateConfirm(StoreItemData crate)
	{
		StoreCrateData crateData = (StoreCrateData)(object)crate;
		if (HasEnoughCurrency (crateData)) {
			UIManager.instance.ToggleScreenOverlay (true);
			GlobalAppData.instance.PurchaseStoreCrate(crateData, CratePurchaseCallback);
		} else {
			ShowErrorMessage (errorMessageHeader.localisedString, errorMessageNotEnoughCurrency.localisedString);
		}
	}

	/// <summary>
	/// A null box means the purchase failed; otherwise the overlay is hidden when the box UI shows,
	/// and LuckBoxDisplayCallback runs after it.
	/// </summary>
	void CratePurchaseCallback(luckyBoxInfo data)
	{
		if (data == null) 
		{
			ShowErrorMessage (errorMessageHeader.localisedString, errorMessagePurchaseFail.localisedString);
			UIManager.instance.ToggleScreenOverlay (false);
		} 
		else 
		{
			LuckyBoxProvider.Instance.HideUIDelegate = delegate{
				UIManager.instance.SetCameraActivationState(false);
			};
			
			LuckyBoxProvider.Instance.ShowUIDelegate = delegate{
				UIManager.instance.SetCameraActivationState(true);
				UIManager.instance.ToggleScreenOverlay (false);
			};

			LuckyBoxProvider.Instance.ShowLuckyBoxAsync(data, LuckBoxDisplayCallback);
		}
	}

	/// <summary>
	/// Reloads the profile and refreshes the header on success; the deck screen re-init and a full
	/// store Initialise run in either case.
	/// </summary>
	private void LuckBoxDisplayCallback()
	{
		GlobalAppData.instance.GetBackendManager().GetUserData(delegate(bool success,ProfileData profile) 
		{
			GlobalAppData myGlobalAppData = GlobalAppData.instance;
			if (success) 
			{
				myGlobalAppData.playerProfile = profile;
				UIManager.instance.RefreshHeader ();
			}
			UIManager.instance.ReInitialiseDeckScreen (false);
			Initialise();
		});
	}

	#endregion

	#region Utility

	/// <summary>
	/// Builds an info popup with no cancel button and no callback; nothing is shown when
	/// GlobalAppData has no instance.
	/// </summary>
	void ShowErrorMessage(string header, string body)
	{
		PopupData popupData = new PopupData();
		popupData.bCancel = false;
		popupData.headerText = header;
		popupData.bodyText = body;
		popupData.callback = null;

		if (GlobalAppData.instance != null)
		{
			GlobalAppData.instance.ShowPopup (popupData);
		}
	}



	#endregion
	
}
