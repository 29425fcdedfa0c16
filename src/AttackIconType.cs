/// <summary>
/// The attack icon a card shows, from its primary weapon's target types.
/// </summary>
public enum AttackIconType
{
    Ground,
    Air,
    AirAndGround,
    Building
}
