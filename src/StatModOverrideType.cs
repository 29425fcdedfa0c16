/// <summary>
/// Stat mod override modes: Replace is 0 and ResetLifeTime is 1.
/// </summary>
public enum StatModOverrideType
{
    Replace,
    ResetLifeTime
}
