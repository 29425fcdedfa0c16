using UnityEngine;

/// <summary>
/// Simple enum describing how a weapon effect damages when interacting with a target
/// </summary>
public enum WeaponEffectDealType
{
    /// <summary>
    /// Direct is zero, the value of an unset deal type.
    /// </summary>
    Direct,
    Area,
    Penetrating,
    Arc
}
