/// <summary>
/// Pairs a card id with an amount of that card.
/// </summary>
public class luckyBoxCardInfo
{
    public string id { get; set; }
    public int amount { get; set; }
}
