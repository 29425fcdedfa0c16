/// <summary>
/// Whom a stat mod applies to: the entity itself or its player. Parsed by name from stat mod data.
/// </summary>
public enum InfluenceTarget
{
    Self,
    Player
}
