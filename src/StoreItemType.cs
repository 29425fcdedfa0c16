/// <summary>
/// A store entry is a card, a box or a leader box.
/// </summary>
public enum StoreItemType
{
    Card,
    Box,
    LeaderBox
}
