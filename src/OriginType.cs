/// <summary>
/// What a stat mod or damage came from (OriginDefinition.Type).
/// </summary>
public enum OriginType
{
    Undefined,
    Behaviour,
    Player,
    WeaponEffect
}
