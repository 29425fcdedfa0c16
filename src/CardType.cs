/// <summary>
/// A card's kind, parsed by name from unitData.cardType ("Hero", "Special", ...).
/// </summary>
public enum CardType
{
    None,
    Normal,
    Hero,
    Special
}
