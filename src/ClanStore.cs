/// <summary>
/// One clan store offer row: bundle, item type, player and member rewards, amount, currency, price,
/// price increase and times offered.
/// </summary>
public class ClanStore : IUniqueId {
	public ClanStore ()
	{
	}

	public string uniqueID { get; set; }

	public int bundleID { get; set; }

	public string type { get; set; }

	public string playerReward { get; set; }

	public string clanMemberReward { get; set; }

	public int amount { get; set; }

	public string currencyType { get; set; }

	public int price { get; set; }

	public int priceIncrease { get; set; }

	public int timesOffered { get; set; }
}
