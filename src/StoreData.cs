/*
 * Store catalog types. StoreItemData holds the shared price fields and the item type. Card and
 * crate subclasses set that type in their constructors, and StoreData groups all item lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreCardData : StoreItemData
{
    public int number;
    /// <summary>
    /// SecuredInt holds the costs here, unlike the plain int fields.
    /// </summary>
    public SecuredInt currentCost;
    public int remainingCards;
    public SecuredInt costForRemainingCards;
    public string offerID;

    public StoreCardData()
    {
        itemType = StoreItemType.Card;
    }
}


public class StoreCrateData : StoreItemData
{
    public string name;
    public string iconId;
    public int scMin;
    public int scMax;
    public int cardCount;
    public int minRareCount;
    public int minEpicCount;
    public int minLegendaryCount;
    public float scBonusAmount;

    public StoreCrateData()
    {
        itemType = StoreItemType.Box;
    }
}

/// <summary>
/// Container for the store's cards, crates, currency bundles, soft-currency bundles and special
/// offers.
/// </summary>
public class StoreData
{
    public List<StoreCardData> cards;
    public List<StoreCrateData> crates;
    public List<currencyBundleData> currencyBundles;
    public List<softCurrencyBundleData> softCurrencyBundles;
    public List<specialOfferData> specialOffers;
}

public class StoreItemData
{
    /// <summary>
    /// Protected, so it is set by subclass constructors or SetStoreItemType.
    /// </summary>
    protected StoreItemType itemType;
    public string id;
    public int cost;
    public CurrencyType currencyCode;
    public int amount;
    public int purchaseAmount;
    public int maxPurchaseAmount;
    public int priceIncrease;

    /// <summary>
    /// Price rises linearly with the number of purchases: cost 100, purchaseAmount 3 and
    /// priceIncrease 20 give 160.
    /// </summary>
    public int GetCorrectPrice()
    {
        int price = cost + (purchaseAmount * priceIncrease);
        return price;
    }

    public StoreItemType GetStoreItemType ()
    {
        return itemType;
    }

    public void SetStoreItemType(StoreItemType t)
    {
        itemType = t;
    }
}
