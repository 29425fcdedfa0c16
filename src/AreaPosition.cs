using System;

/// <summary>
/// Map areas. Flags, so an entity standing in several areas is at each of them.
/// </summary>
[Flags]
public enum AreaPosition
{
    None = 0,
    LeftLane = 1,
    MiddleLane = 2,
    RightLane = 4,
    Center = 8
}
