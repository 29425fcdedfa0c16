/// <summary>
/// An entity's kind, parsed by name from unitData.entityType. Unit is the same value as Troop:
/// the code names played troops both ways.
/// </summary>
public enum EntityType
{
    Base,
    Spell,
    Troop,
    Unit = Troop
}
