/*
 * Store purchase popup set up by one of four Initialise overloads, each of which stores at most
 * one confirm callback and clears the others, so OnConfirm knows which one to invoke. Card items
 * show the card with its description, crates show their contents, and crates with a currency
 * bundle show the currency panel instead. On the card-purchase path bPurchaseInProgress stays set
 * until PurchaseCompleteCallback reports the result and spawns a pooled feedback number on
 * success. The other paths clear the flag at once and close the popup.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseConfirmationHandler : MonoBehaviour {

	[SerializeField]
	PurchasePopupCardInfoHandler cardInfoDisplay;

	[SerializeField]
	Text descriptionText;

	[SerializeField]
	CrateContentInfoHandler crateInfo;

	[SerializeField]
	CurrencyInfoHandler currencyInfo;

    [SerializeField]
    Animator cardPurchasedAnim;

    /// <summary>
    /// The item from the latest Initialise; it is handed back to callback or crateCallback on
    /// confirm.
    /// </summary>
    StoreItemData data;
	softCurrencyBundleData softCurrencyBundleData;

	Action<StoreItemData, bool> callback;
	Action<StoreItemData> crateCallback;
	Action<IUniqueId> crateSpofCallback;
	Action<softCurrencyBundleData> softCurrencyBundleCallback;
	/// <summary>
	/// Handed to crateSpofCallback on confirm; only the spof overload sets it.
	/// </summary>
	IUniqueId crateSpofID;

    /// <summary>
    /// Single card purchase setup: callback receives the item and whether multiple cards were
    /// bought. remainingCards is kept so the success feedback can show "+N".
    /// </summary>
    public void Initialise(StoreItemData data, Action<StoreItemData, bool> callback) {
		this.data = data;
		this.callback = callback;
		crateCallback = null;
		crateSpofCallback = null;
		softCurrencyBundleCallback = null;
		currencyInfo.gameObject.SetActive( false );
		if( data is StoreCardData ) {
			crateInfo.gameObject.SetActive( false );
			StoreCardData cardData = (StoreCardData)data;
			remainingCardsAmount = cardData.remainingCards;
			cardInfoDisplay.Initialise( (StoreCardData)data, null );

			string itemID = ((StoreCardData)data).id;
			unitData card = null;

			// Ids containing "clansh" are clan store entries: the unit id is read from the
			// matching clanStoreData entry's playerReward instead of the item id.
			if( itemID.Contains( "clansh" ) ) {
				// retrieve cardid from StoreData
				ClanStore cardInst = GlobalAppData.instance.clanStoreData.FirstOrDefault( c => c.uniqueID == itemID );
				card = GlobalAppData.instance.unitsDictionary[cardInst.playerReward];
			} else {
				card = GlobalAppData.instance.unitsDictionary[itemID];
			}
			// The description is the localized string keyed by the unit id plus "_desc", while the
			// other overloads use card.desc directly.
			descriptionText.text = StringUtility.GetLocalizedString( card.uniqueID + "_desc" );
		} else if( data is StoreCrateData ) {
			cardInfoDisplay.Initialise( (StoreCrateData)data, null );
			descriptionText.text = string.Empty;

			crateInfo.gameObject.SetActive( true );
			crateInfo.Initialise( (StoreCrateData)data );
		} else {
			Debug.LogWarning( "ERROR UNKNOWN TYPE OF STORE ITEM DATA" );
			descriptionText.text = string.Empty;
		}
		gameObject.SetActive( true );
	}

	/// <summary>
	/// Crate purchase setup; on confirm the callback receives the item. The display work is shared
	/// with the spof overload through SetupCrateData.
	/// </summary>
	public void Initialise( StoreItemData data, Action<StoreItemData> callback = null ) {
		crateCallback = callback;
		crateSpofCallback = null;
		SetupCrateData( data );
	}

	public void Initialise( StoreItemData data, IUniqueId spofID, Action<IUniqueId> spofCallback = null ) {
		crateSpofID = spofID;
		crateSpofCallback = spofCallback;
		crateCallback = null;
		SetupCrateData( data );
	}

	/// <summary>
	/// Shared display setup for the two crate overloads. It clears the card and bundle callbacks
	/// but leaves crateCallback and crateSpofCallback as the caller set them.
	/// </summary>
	void SetupCrateData( StoreItemData data ) {
		this.data = data;
		callback = null;
		softCurrencyBundleCallback = null;
		currencyInfo.gameObject.SetActive( false );
		if( data is StoreCardData ) {
			crateInfo.gameObject.SetActive( false );
			cardInfoDisplay.Initialise( (StoreCardData)data, null );
			unitData card = GlobalAppData.instance.unitsDictionary[((StoreCardData)data).id];
			descriptionText.text = card.desc;
		} else if( data is StoreCrateData ) {
			cardInfoDisplay.Initialise( (StoreCrateData)data, null );
			descriptionText.text = string.Empty;

			crateInfo.gameObject.SetActive( true );
			crateInfo.Initialise( (StoreCrateData)data );
		} else {
			Debug.LogWarning( "ERROR UNKNOWN TYPE OF STORE ITEM DATA" );
			descriptionText.text = string.Empty;
		}
		gameObject.SetActive( true );
	}

	/// <summary>
	/// When a bundle is given with a crate item, the currency panel replaces the crate contents,
	/// and the callback receives the bundle on confirm.
	/// </summary>
	public void Initialise( StoreItemData data, softCurrencyBundleData softCurBundleData, Action<softCurrencyBundleData> callback ) {
		this.data = data;
		softCurrencyBundleData = softCurBundleData;
		this.callback = null;
		crateCallback = null;
		crateSpofCallback = null;
		softCurrencyBundleCallback = callback;
		if( data is StoreCardData ) {
			crateInfo.gameObject.SetActive( false );
			currencyInfo.gameObject.SetActive( false );
			cardInfoDisplay.Initialise( (StoreCardData)data, null );
			unitData card = GlobalAppData.instance.unitsDictionary[((StoreCardData)data).id];
			descriptionText.text = card.desc;
		} else if( data is StoreCrateData ) {
			// The currency and crate panels are toggled opposite to each other, so only one of
			// them is visible.
			if( softCurrencyBundleData != null ) {
				cardInfoDisplay.Initialise( softCurrencyBundleData, null );
				currencyInfo.gameObject.SetActive( true );
				crateInfo.gameObject.SetActive( false );
				currencyInfo.Initialise( softCurrencyBundleData );
			} else {
				cardInfoDisplay.Initialise( (StoreCrateData)data, null );
				crateInfo.gameObject.SetActive( true );
				currencyInfo.gameObject.SetActive( false );
				crateInfo.Initialise( (StoreCrateData)data );
			}
			descriptionText.text = string.Empty;
		} else {
			// Unlike the other overloads, this one leaves the description text as it was for
			// unknown item types.
			Debug.LogWarning( "ERROR UNKNOWN TYPE OF STORE ITEM DATA" );
		}
		gameObject.SetActive( true );
	}

	/// <summary>
	/// Blocks repeated confirms; on the card-purchase path it stays true until
	/// PurchaseCompleteCallback clears it.
	/// </summary>
	bool bPurchaseInProgress;

	public void OnConfirm( bool multipleCards ) {
		if(bPurchaseInProgress)
		{
			return;
		}

		bPurchaseInProgress = true;
		bMultipleCards = multipleCards;

		// The card-purchase path returns without closing, so the popup stays open for the "go"
		// animation trigger and for the feedback number spawned by PurchaseCompleteCallback.
		if(callback != null)
		{
			callback(data, multipleCards);
            if(cardPurchasedAnim != null)
            {
                cardPurchasedAnim.SetTrigger("go");
            }
			return;
		}
		else if(crateCallback != null)
		{
			crateCallback(data);

			bPurchaseInProgress = false;
		}
		else if(crateSpofCallback != null)
		{
			crateSpofCallback(crateSpofID);
			bPurchaseInProgress = false;
		}
		else if(softCurrencyBundleCallback != null)
		{
			softCurrencyBundleCallback(softCurrencyBundleData);

			bPurchaseInProgress = false;
		}
		else
		{
			Debug.LogWarning("NO CALLBACK IN PURCHASE CONFIRM FLOW");
		}

		// Every path except the card-purchase one reaches this close.
		ClosePopup();
	}

	//================ fade-in purchase feedback ================

	[SerializeField] TimedPoolableObject boughtCardAmountPrefab;
	[SerializeField] GameObject cardBuyingFeedbackRoot;
	GameObject cardBuyingTimedNumberObj;
	/// <summary>
	/// Copied from StoreCardData.remainingCards by the card overload, and shown as "+N" in the
	/// feedback only when bMultipleCards is set.
	/// </summary>
	int remainingCardsAmount;
	bool bMultipleCards;

	/// <summary>
	/// Feedback spawns only while a confirm is pending. The flag is cleared in either case, so a
	/// later result with no new confirm does nothing.
	/// </summary>
	public void PurchaseCompleteCallback( bool _bSuccess ) {
		if(bPurchaseInProgress)
		{
			if(_bSuccess)
			{
				SpawnPurchaseFeedbackAsset();
			}
		}
		bPurchaseInProgress = false;
	}

	void SpawnPurchaseFeedbackAsset() {
		if(boughtCardAmountPrefab != null)
		{
			// The feedback instance comes from the asset pool and is placed under
			// cardBuyingFeedbackRoot at its local origin with unit scale, so the root's position
			// decides where it shows.
			IPoolable amountIndicationPrefabBase = AssetProvider.Instance.GetAsset(boughtCardAmountPrefab);
			cardBuyingTimedNumberObj = amountIndicationPrefabBase.GetRootObject();
			cardBuyingTimedNumberObj.transform.SetParent(cardBuyingFeedbackRoot.transform);
			cardBuyingTimedNumberObj.transform.localPosition = Vector3.zero;
			cardBuyingTimedNumberObj.transform.localScale = Vector3.one;

			// For a single card the prefab's own text is left unchanged.
			if(bMultipleCards)
			{
				cardBuyingTimedNumberObj.GetComponentInChildren<Text>().text = "+" + remainingCardsAmount;
			}
		}
	}

	void OnDisable() {
		// Hands the spawned feedback number back to its pool when the popup is hidden.
		if(cardBuyingTimedNumberObj != null)
		{
			cardBuyingTimedNumberObj.GetComponent<TimedPoolableObject>().FireOnRelease();
		}
	}

	//===========================================================

	public void ClosePopup() {
		// Hiding the object triggers OnDisable, which releases any spawned feedback number.
		gameObject.SetActive( false );
	}
}
