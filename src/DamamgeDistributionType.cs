/// <summary>
/// How a projectile's damage is shared out: all to the first hit, or spread over its lifetime.
/// </summary>
public enum DamamgeDistributionType
{
    OnlyFirst,
    SpreadByLifeTime
}
