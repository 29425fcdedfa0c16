/*
 * Builds the clan store's card and crate lists for one bundle from the global ClanStore rows, and
 * it reports timing around the store reset. Initialize must run before cards or crates are read.
 * It routes each row by type into a StoreCardData or StoreCrateData, and GatherInfo copies
 * pricing, type, currency and purchase count onto that item. Rows of any other type are skipped.
 */
using System;

public class ClanStoreData
{
	public ClanStoreData () {}

	public string storeID{ get; set; }

	public int bundleID{ get; set; }

	public System.Collections.Generic.List<StoreCardData> cards{ get; set; }

	public System.Collections.Generic.List<StoreCrateData> crates{ get; set; }

	public string resetTimer{ get; set; }

	public System.Collections.Generic.Dictionary<string, StoreItemStatus> itemStatus{ get; set; }

	public void Initialize()
	{
		// Fresh lists on each call, so running Initialize again rebuilds the lists instead of
		// appending to them.
		cards = new System.Collections.Generic.List<StoreCardData> ();
		crates = new System.Collections.Generic.List<StoreCrateData> ();

		GlobalAppData appData = GlobalAppData.instance;

		var cStoreData = appData.clanStoreData.FindAll(x => x.bundleID == bundleID);
		foreach (var cStore in cStoreData)
		{
			switch (cStore.type) {
			case "card":
			{
					var cardData = new StoreCardData();
					GatherInfo(cardData, cStore);
					cards.Add(cardData);
				break;
			}
			case "box":
			case "leaderbox":
				{
					StoreCrateData crateData = null;
					string reward = cStore.playerReward;
					rewardData rewardData = appData.rewardDictionary.GetValueOrNull<string, rewardData> (reward);
					if (rewardData != null)
					{
						int arena = appData.getArenaLevel();
						// Crate info is fetched with a key built from the reward's itemID combined
						// with the player's arena level.
						crateData = BackendManager.Instance.getCrateInfo(rewardData.itemID + arena, arena);
					}
					else
					{
						// A row with no matching reward still produces a blank crate carrying
						// store data.
						crateData = new StoreCrateData();
					}
					GatherInfo(crateData, cStore);
					crates.Add(crateData);
					break;
				}
			}
		}
	}

	public void GatherInfo(StoreItemData item, ClanStore cStore)
	{
		item.amount = 1;
		item.id = cStore.uniqueID;

		item.maxPurchaseAmount = (int)cStore.timesOffered;
		item.priceIncrease = cStore.priceIncrease;
		item.cost = (int)cStore.price;

		switch (cStore.type)
		{
			case "card": item.SetStoreItemType(StoreItemType.Card);
				break;
			case "box": item.SetStoreItemType(StoreItemType.Box);
				break;
			case "leaderbox": item.SetStoreItemType(StoreItemType.LeaderBox);
				break;
		}
		// An unknown currency code leaves currencyCode unchanged.
		switch (cStore.currencyType)
		{
			case "hc": item.currencyCode = CurrencyType.HardCurrency;
				break;
			case "sc": item.currencyCode = CurrencyType.SoftCurrency;
				break;
			case "clanSC": item.currencyCode = CurrencyType.ClanCurrency;
				break;
		}

		if (itemStatus != null)
		{
			// The purchase count comes from the status map by item ID, and a missing entry keeps
			// the item's existing count.
			StoreItemStatus status = itemStatus.GetValueOrNull(item.id);
			if (status != null)
			{
				item.purchaseAmount = status.purchaseCount;
			}	
		}
	}

	public int GetRemainingSecondsToUnlockNextStore()
	{
		int secondsToUnlock = 120;
		int resetTimeLeft = TimeHelper.GetSecondsUntilTargetTime (resetTimer);

		// Within 120 seconds either side of the reset, returns the time left until the reset plus
		// 120 seconds, so a reset 30 seconds ago gives 90. Farther from the reset it returns 0.
		if (Math.Abs (resetTimeLeft) < secondsToUnlock) {
			DateTime newDateTime = DateTime.Parse (resetTimer);
			newDateTime = newDateTime.AddSeconds (secondsToUnlock);

			resetTimeLeft = TimeHelper.GetSecondsUntilTargetTime (newDateTime);
			return resetTimeLeft;
		}
		return 0;
	}
}
