using UnityEngine;
using TrueSync;
using Warzone.Helper;

/// <summary>
/// Holds all information about the shield of a unit.
/// This can be mild behaviour changing information for the entityblehaviour_shield.cs such as, what the shield looks like
/// and how it blocks damage and how large it is.
/// </summary>
public struct ShieldInfo
{
    public ShieldType Type;

    public int MaxAmount;    
    public float RegenSpeed;
    public float ArcSize;
	// Percentage of the total regenwaittime that the shield has to wait before it starts to regen after receiving damage.
	public float RegenWaitTime;

    /// <summary>
    /// Returns true only for LimitedArc shields when the hit lies within half the arc size of the
    /// shield's up direction; any other shield type returns false.
    /// </summary>
    public bool TestIfInShieldArc(Transform shieldTrans, Vector2 effectOrigin)
    {
        bool inShieldArc = false;

        if (Type.HasFlag(ShieldType.LimitedArc))
        {
            // Get angle between the hit and the shield rotation
            // Shield up-direction as Vector2
            var shieldForwardVec = (Vector2)shieldTrans.up;
            var hitVector = effectOrigin - shieldTrans.position.ToVector2();
            var angle = VectorHelper.SignedAngleBetween(shieldForwardVec, hitVector);

            // The signed angle must lie within half the arc size on either side of the
            // shield's up direction.
            if (angle > -ArcSize / 2f && angle < ArcSize / 2f)
            {
                inShieldArc = true;
            }
        }

        return inShieldArc;
    }
}
