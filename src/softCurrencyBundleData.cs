/// <summary>
/// Soft-currency bundle bought with hard currency: name, amount, hard-currency price and bonus.
/// </summary>
public class softCurrencyBundleData : IUniqueId
{
    public softCurrencyBundleData() { }

    public string uniqueID { get; set; }
    public string name { get; set; }
    public int amount { get; set; }
    public int priceHC { get; set; }
    public float bonus { get; set; }
}
