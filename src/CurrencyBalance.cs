/// <summary>
/// Player currency and progress counters: sc, hc, xp and medals.
/// </summary>
public class CurrencyBalance
{
    public CurrencyBalance () {}

    public int sc { get; set; }
    public int hc { get; set; }
    public int xp { get; set; }
    public int medals { get; set; }
}
