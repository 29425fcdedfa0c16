/*
 * Value data for one weapon effect, with helpers that scale its values. Because this is a struct,
 * the mutating helpers change only the copy they are called on, so they must be called on the
 * stored field or variable.
 */
using UnityEngine;

public struct WeaponEffectDefinition
{
    public int EffectValue;
    public int BaseBuildingEffectValue;

    public float AreaEffectRadius;
    public bool IsSpellEffect;

    public StatModDefinition StatMod;
    public WeaponEffectType WeaponEffectType;

    public WeaponEffectDealType EffectDealType;
    public UnitType AreaOfEffectTargetTypes;

    public bool OnlyUseStatModEffectDamage;

    public float ArcSize;

    public float ArcLength;

    /// <summary>
    /// Splits the values across whole ticks, using integer division for the int fields: lifetime 10
    /// and interval 3 give 3 ticks, so EffectValue 100 becomes 33. When lifetime is shorter than
    /// the interval, ticks is 0 and nothing changes.
    /// </summary>
    public void SetSpreadEffectValues(float lifetime, float intervalSpeed)
    {
        int ticks = (int)(lifetime / intervalSpeed);
        if (ticks == 0) return;
        EffectValue /= ticks;
        BaseBuildingEffectValue /= ticks;
        StatMod.Value /= ticks;
    }

    /// <summary>
    /// Truncates toward zero, so EffectValue 7 with factor 0.5 becomes 3; StatMod.Value is not
    /// scaled.
    /// </summary>
    public void AdjustEffectValuesByFactor(float factor)
    {
        EffectValue = (int)(EffectValue * factor);
        BaseBuildingEffectValue = (int)(BaseBuildingEffectValue * factor);
    }

    public static WeaponEffectDefinition CreateSimpleDamageDefFromValue(int value, bool spellEffect)
    {
        return new WeaponEffectDefinition
        {
            EffectValue = value,
            BaseBuildingEffectValue = value,
            IsSpellEffect = spellEffect
        };
    }

    /// <summary>
    /// Only EffectValue is set; WeaponEffectType and BaseBuildingEffectValue keep their defaults.
    /// </summary>
    public static WeaponEffectDefinition CreateSimpleHealDefFromValue(int value)
    {
        return new WeaponEffectDefinition
        {
            EffectValue = value
        };
    }

}
