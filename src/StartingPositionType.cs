/// <summary>
/// Where a shot projectile starts. The silo values name GenericData fields of the main base.
/// </summary>
public enum StartingPositionType
{
    RelativePosition,
    RandomPosition,
    StrongestTargetsPos,
    LeftSiloSpawnPos,
    RightSiloSpawnPos
}
