/// <summary>
/// Card offer row for a bundle and arena: the unit it sells, its soft-currency price, purchase cap,
/// visibility and percentage.
/// </summary>
public class cardStore : IUniqueId{
	public cardStore ()
	{
	}
	public string uniqueID {get;set;}
	public int bundleID {get;set;}
	public int arena {get;set;}
	public string unitDataID {get;set;}
	public string name {get;set;}
	public int priceSC {get;set;}
	public int maxPurchaseAmount {get;set;}
	public int visible {get;set;}
	public int percentage {get;set;}
}
