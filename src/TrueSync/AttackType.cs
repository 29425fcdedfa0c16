/*
 * Attack traits as bit flags in the TrueSync namespace; each value is one bit, from 1 up to 512,
 * so one attack can carry several, such as Ranged | Piercing, tested with bitwise AND.
 */
using System;

namespace TrueSync
{
    #region AttackType enum documentation
    /// <summary>
    ///   There are these various attack types
    /// </summary>
    #endregion

    [Flags]
    public enum AttackType {
        None     = 0,
        Ranged   = 1 << 0,
        Suicidal = 1 << 1,
        Melee    = 1 << 2,
        Continuous = 1 << 3,
        Increasing = 1 << 4,
        LifeLeach  = 1 << 5,
        ExitMinion = 1 << 6,
        Infinite   = 1 << 7,
        Piercing   = 1 << 8,
        Dash       = 1 << 9
    }
}
