/// <summary>
/// Six lowercase spawn kinds, attack through drop, numbered 0 to 5.
/// </summary>
public enum UnitSpawnType
{
    attack,
    defence,
    plattformDefence,
    spawn,
    normal,
    drop
}
