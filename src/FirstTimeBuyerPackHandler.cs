using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Fills an offer card for a special offer, either a box or a pack, or a first-time-buyer currency
/// bundle.
/// </summary>
public class FirstTimeBuyerPackHandler : MonoBehaviour {

	private IUniqueId data;
	// reference to the data containing the amount of rewards/the time left to buy/etc..
	private Action<IUniqueId> callback;
	[SerializeField] private Text headerTF;
	// text that displays the max(?) amount of packs to buy
	[SerializeField] private Text timerTF;
	// the text containing the time left to purchase
	[SerializeField] private GameObject[] specialOfferElements;
	// the panel that is activated to show SC, HC and chests rewards
	[SerializeField] private Image boxRewardImage;
	// the boxes that just gets the image source changed to image of the box template
	[SerializeField] private Text[] rewardTFs;
	// rewards text
	[SerializeField] private Text priceTF;
	// the price of the iapItem
	[SerializeField] private Image backgroundIMG;
	// background of the item
	[SerializeField] private CardHandler cardOfferCardHandler;
	// prefab for the units that we sell
	[SerializeField] private Text cardAmountTF;
	[SerializeField] private Text ingameCurrencyPriceTF;
	[SerializeField] private Color scColor;
	[SerializeField] private Color hcColor;
	[SerializeField] private GameObject scIcon;
	[SerializeField] private GameObject hcIcon;
	[SerializeField] private Button purchaseButton;

	public void Initialise(IUniqueId _data, Action<IUniqueId> _callback)
	{
		data = _data;
		callback = _callback;
		// Data of any other type leaves the card untouched.
		if (data is specialOfferData)
		{
			specialOfferData tempData = data as specialOfferData;
			// special offer data MUST BE of either box or pack type, to be shown in outfitter screen
			if (tempData.type == "box")
			{
				displayBoxOffer(tempData);
			}
			else
			{
				displayPackOffer(tempData);
			}
		}
		else if (data is currencyBundleData)
		{
			currencyBundleData tempData = data as currencyBundleData;
			displayFirstTimeBuyerPack(tempData);
		}
	}

	private void displayPackOffer(specialOfferData data)
	{
		// The offer ID is colon-separated: item reward first, then two more reward IDs; fewer than
		// three parts throws.
		string[] rewardIds = data.id.Split(':');

		// An arena-specific reward ID (ID plus arena level) is tried first, falling back to the
		// plain ID.
		rewardData reward1 = GlobalAppData.instance.rewardDictionary.ContainsKey(rewardIds[1] + GlobalAppData.instance.getArenaLevel()) ? GlobalAppData.instance.rewardDictionary[rewardIds[1] + GlobalAppData.instance.getArenaLevel()] : null;
		if (reward1 == null)
		{
			reward1 = GlobalAppData.instance.rewardDictionary.ContainsKey(rewardIds[1]) ? GlobalAppData.instance.rewardDictionary[rewardIds[1]] : null;
		}
		rewardData reward2 = GlobalAppData.instance.rewardDictionary.ContainsKey(rewardIds[2]) ? GlobalAppData.instance.rewardDictionary[rewardIds[2]] : null;

		#region initialize the reward data, currency bundle data
		currencyBundleData bundleData = null;
		if (!string.IsNullOrEmpty(data.pricePack))
			bundleData = GlobalAppData.instance.currencyBundles.Find(x => x.currencyPackID == data.pricePack);
		else
			Debug.LogError("No Price found for : " + data.uniqueID);
		if (!string.IsNullOrEmpty(data.imageURL))
		{
			UIManager.instance.LoadSpriteFromServerOrCache(backgroundIMG, data.imageURL);
		}
		// download the background image if it exists (first time buyer pack doesn't have this)

		string headerText = string.IsNullOrEmpty(data.locaHeaderID) ? string.Empty : StringUtility.GetLocalizedString(data.locaHeaderID);
		// The localized header may hold a {0} slot filled with the offer's extra value.
		headerText = string.Format(headerText, data.extraValue);
		if (data.type == "pack")
		{
			rewardData reward3 = GlobalAppData.instance.rewardDictionary.ContainsKey(rewardIds[0] + GlobalAppData.instance.getArenaLevel()) ? GlobalAppData.instance.rewardDictionary[rewardIds[0] + GlobalAppData.instance.getArenaLevel()] : null;
			// A pack without a price bundle is not drawn at all, and neither is a card pack below.
			if (bundleData != null)
				Initialise(reward1, reward2, reward3, bundleData, headerText, data.getEndDate());
		}
		else if (data.type == "cardPack")
		{
			rewardData itemReward = GlobalAppData.instance.rewardDictionary.ContainsKey(rewardIds[0]) ? GlobalAppData.instance.rewardDictionary[rewardIds[0]] : null;
			if (bundleData != null)
				Initialise(reward1, reward2, itemReward, bundleData, headerText, data.getEndDate(), true);
		}
		#endregion
	}

	private void displayBoxOffer(specialOfferData data)
	{
		string headerText = string.IsNullOrEmpty(data.locaHeaderID) ? string.Empty : StringUtility.GetLocalizedString(data.locaHeaderID);
		headerText = string.Format(headerText, data.extraValue);

		// define the current special offer
		rewardData item = GlobalAppData.instance.rewardDictionary.ContainsKey(data.id) ? GlobalAppData.instance.rewardDictionary[data.id] : null; 

		// Boxes are priced in in-game currency, so the overload without a bundle is used.
		Initialise(null, null, item, headerText, data.getEndDate(), data.priceHC, data.priceSC, false);
	}

	private void displayFirstTimeBuyerPack(currencyBundleData data)
	{
		// get the individual components of the first time buyer pack
		string[] rewardIds = data.rewardIDs.Split(":"[0]);
		rewardData reward1 = GlobalAppData.instance.rewardDictionary[rewardIds[0]];
		rewardData reward2 = GlobalAppData.instance.rewardDictionary[rewardIds[1]];
		rewardData reward3 = GlobalAppData.instance.rewardDictionary[rewardIds[2]];
		Debug.Log("FTB END TIME: " + GlobalAppData.instance.playerProfile.ftbUntil);
		// Arena zero uses a pack size of 5; higher arenas read it from the list entry one below
		// the level, since the list is zero-based.
		int packSize = 5;
		if (GlobalAppData.instance.getArenaLevel() > 0)
		{
			packSize = GlobalAppData.instance.arenaDataList[GlobalAppData.instance.getArenaLevel() - 1].firstTimeBuyerPackValue;
		}
		string headerText = StringUtility.GetLocalizedString("FirstTimeBuyerHeader");
		headerText = string.Format(headerText, packSize);
		// The first-time-buyer end time comes from the player's profile, not from the offer data.
		Initialise(reward1, reward2, reward3, data, headerText, TimeHelper.ParseStringToTime(GlobalAppData.instance.playerProfile.ftbUntil, true));
	}

	/// <summary>
	/// Real-money variant: the price text comes from the bundle, which must not be null.
	/// </summary>
	public void Initialise(rewardData SCrewards, rewardData HCrewards, rewardData itemReward, currencyBundleData bundleData, 
	                       string headerText, System.DateTime endDate, bool isCardPack = false)
	{
		// set the current header of the box
		headerTF.text = headerText;
		// set the currecnt timer for the box
		timerTF.text = getRemainingOfferTimeString(endDate);
		// show only the SC / HC rewards if they are existing, otherwise show the itemRewards exclusively
		if (SCrewards != null)
		{
			rewardTFs[0].text = "x" + SCrewards.amount.ToString();
			specialOfferElements[0].SetActive(true);
		}
		else
		{
			specialOfferElements[0].SetActive(false);
		}
		if (HCrewards != null)
		{
			rewardTFs[1].text = "x" + HCrewards.amount.ToString();
			specialOfferElements[1].SetActive(true);
		}
		else
		{
			specialOfferElements[1].SetActive(false);
		}
		if (itemReward != null)
		{
			if (isCardPack)
			{
				//setup unit data for each unit
				unitData unit = GlobalAppData.instance.unitsDictionary[itemReward.itemID];
				cardOfferCardHandler.Initialise(unit, false);
				cardOfferCardHandler.gameObject.SetActive(true);
				specialOfferElements[2].SetActive(false);
				cardAmountTF.text = "x" + itemReward.amount;
			}
			else
			{
				string tempItemString = string.Empty;
				// check for last character being x
				if (itemReward.itemID[itemReward.itemID.Length - 1] == 'x')
				{
					tempItemString = itemReward.itemID.Substring(0, itemReward.itemID.Length - 1);
					tempItemString += GlobalAppData.instance.getArenaLevel();
				}
				else
				{
					tempItemString = itemReward.itemID;
				}

				StoreCrateData itemData = BackendManager.Instance.getCrateInfo(tempItemString, GlobalAppData.instance.getArenaLevel());
				rewardTFs[2].text = StringUtility.GetLocalizedString(itemData.name + "_name") ;
				boxRewardImage.sprite = GlobalAppData.instance.GetUnitIcon(itemData.iconId, false);
				specialOfferElements[2].SetActive(true);
				cardOfferCardHandler.gameObject.SetActive(false);
			}

		}
		else
		{
			cardOfferCardHandler.gameObject.SetActive(false);
			specialOfferElements[2].SetActive(false);
		}
		// set the price tag accordingly
		priceTF.text = bundleData.localizedPriceString;
	}

	/// <summary>
	/// In-game currency variant: the real-money price is hidden and SC wins when both prices are
	/// set.
	/// </summary>
	public void Initialise(rewardData SCrewards, rewardData HCrewards, rewardData itemReward, string headerText, System.DateTime endDate, int hcPrice, int scPrice, bool isCardPack = false)
	{
		// set the current header of the box
		headerTF.text = headerText;
		// set the currecnt timer for the box
		timerTF.text = getRemainingOfferTimeString(endDate);
		// show only the SC / HC rewards if they are existing, otherwise show the itemRewards exclusively
		if (SCrewards != null)
		{
			rewardTFs[0].text = "x" + SCrewards.amount.ToString();
			specialOfferElements[0].SetActive(true);
		}
		else
		{
			specialOfferElements[0].SetActive(false);
		}
		if (HCrewards != null)
		{
			rewardTFs[1].text = "x" + HCrewards.amount.ToString();
			specialOfferElements[1].SetActive(true);
		}
		else
		{
			specialOfferElements[1].SetActive(false);
		}
		if (itemReward != null)
		{
			if (isCardPack)
			{
				//setup unit data for each unit
				unitData unit = GlobalAppData.instance.unitsDictionary[itemReward.itemID];
				cardOfferCardHandler.Initialise(unit, false);
				cardOfferCardHandler.gameObject.SetActive(true);
				specialOfferElements[2].SetActive(false);
				cardAmountTF.text = "x" + itemReward.amount;
			}
			else
			{
				string tempItemString = string.Empty;
				// check for last character being x
				if (itemReward.itemID[itemReward.itemID.Length - 1] == 'x')
				{
					tempItemString = itemReward.itemID.Substring(0, itemReward.itemID.Length - 1);
					tempItemString += GlobalAppData.instance.getArenaLevel();
				}
				else
				{
					tempItemString = itemReward.itemID;
				}

				StoreCrateData itemData = BackendManager.Instance.getCrateInfo(tempItemString, GlobalAppData.instance.getArenaLevel());
				rewardTFs[2].text = StringUtility.GetLocalizedString(itemData.name + "_name");
				boxRewardImage.sprite = GlobalAppData.instance.GetUnitIcon(itemData.iconId, false);
				specialOfferElements[2].SetActive(true);
				cardOfferCardHandler.gameObject.SetActive(false);
			}
		}
		else
		{
			cardOfferCardHandler.gameObject.SetActive(false);
			specialOfferElements[2].SetActive(false);
		}

		// set the in-game currency price tag that is used, hide the real money price tag

		if (scPrice > 0)
		{
			ingameCurrencyPriceTF.text = scPrice.ToString();
			ingameCurrencyPriceTF.color = scColor;
			scIcon.gameObject.SetActive(true);
			ingameCurrencyPriceTF.gameObject.SetActive(true);
		}
		else if (hcPrice > 0)
		{
			ingameCurrencyPriceTF.text = hcPrice.ToString();
			ingameCurrencyPriceTF.color = hcColor;
			hcIcon.gameObject.SetActive(true);
			ingameCurrencyPriceTF.gameObject.SetActive(true);
		}
		priceTF.gameObject.SetActive(false);
	}
	/// <summary>
	/// Raises the on click event. Passes the displayed offer data to the purchase callback.
	/// </summary>
	public void OnClick()
	{
		if (callback != null)
		{
			callback.Invoke(data);
		}
	}

	// get the remaining time of the current offer
	private string getRemainingOfferTimeString(DateTime endDate)
	{
		string countdown = TimeHelper.GetRemainingTimeString(endDate);

		string endsInTime = StringUtility.GetLocalizedString("endsIn") + " ";
		endsInTime += countdown;
		return endsInTime;
	}
}
