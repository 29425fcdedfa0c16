using System;

/// <summary>
/// Unit kinds. Flags, so a weapon's target types can hold several.
/// </summary>
[Flags]
public enum UnitType
{
    None = 0,
    Ground = 1,
    Air = 2,
    Building = 4
}
