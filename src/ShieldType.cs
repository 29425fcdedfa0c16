using System;

/// <summary>
/// Enum simply definind the possible types a shield can have, works flag based so
/// you can combine multiple of these types to combine their visuals
/// </summary>
[Flags]
public enum ShieldType
{
    None=0,
    Regenerates=1,
    /// <summary>
    /// Each value is a distinct bit so types combine; a new type would take 4.
    /// </summary>
    LimitedArc=2
}
