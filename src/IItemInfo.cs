/// <summary>
/// Marks what a purchase delivers (a loot box or a card) for the purchase analytics.
/// </summary>
public interface IItemInfo
{
}
