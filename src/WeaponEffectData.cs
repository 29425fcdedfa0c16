/*
 * Weapon effect row with AOE ground and air targeting flags and arc size and length.
 */
using UnityEngine;

public class weaponEffectData : baseData
{
	public weaponEffectData() { }

    public bool bAOETargetGround { get; set; }

    public bool bAOETargetAir { get; set; }

    public float arcSize { get; set; }

    public float arcLength { get; set; }

    /// <summary>
    /// Replaces the first two characters with "ud" and drops a trailing "_p" or "_s": "wa0001_p"
    /// becomes "ud0001". A uniqueID shorter than two characters makes Remove throw.
    /// </summary>
    protected string GetCardIdFromAttackId()
    {
        string cardPrefixId = "ud" + this.uniqueID.Remove(0, 2);
        if (uniqueID.EndsWith("_p") || uniqueID.EndsWith("_s")) cardPrefixId = cardPrefixId.Remove(cardPrefixId.Length - 2, 2);
        return cardPrefixId;
    }
}
