/// <summary>
/// A stat mod's lifetime. None makes no mod at all.
/// </summary>
public enum StatModType
{
    None,
    Permanent,
    Timed,
    Ticking
}
