public class StoreItemStatus
{
    public StoreItemStatus () {}

    //Example: Crate, Card
    public string type { get; set; }

    //Example: CR0002, CA0001
    public string storeItemID { get; set; }

    //Count of how often the unit have been bought
    public int purchaseCount { get; set; }

    //Limit of Purchases
    public int maxPurchaseCount { get; set; }
}
