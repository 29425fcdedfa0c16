/// <summary>
/// Values of unitData's string fields (cardType, unitType, entityType) that the UI compares
/// against; they are the names of CardType, UnitType and EntityType.
/// </summary>
public static class StringConstants
{
    public const string UNIT_SPECIAL = "Special";
    public const string UNIT_HERO = "Hero";
    public const string UNIT_GROUND = "Ground";
    public const string UNIT_AIR = "Air";
    public const string UNIT_BUILDING = "Building";
    public const string UNIT_NONE = "None";
    public const string CARD_SPELL = "Spell";
}
