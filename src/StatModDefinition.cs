/*
 * Value type describing one stat modifier: the stat name, amount, duration, tick interval, kind,
 * influence type and target, plus a unique id. Static factories build timed, ticking and permanent
 * variants that all target Self, and Equals compares two definitions field by field.
 */
using UnityEngine;

public struct StatModDefinition
{
    public string StatName;

    public float Value;
    public float Duration;
    public float TickInterval;

    public StatModType Type;
    public StatModInfluenceType InfluenceType;
    public InfluenceTarget InfluenceTarget;
    public string UniqueId;


    /// <summary>
    /// Compares every field except UniqueId with exact equality, floats included; it is an overload
    /// and does not override object.Equals.
    /// </summary>
    public bool Equals(StatModDefinition otherStatMod)
    {
        return this.StatName == otherStatMod.StatName && this.Value == otherStatMod.Value && this.Duration == otherStatMod.Duration && this.TickInterval == otherStatMod.TickInterval
            && this.Type == otherStatMod.Type && this.InfluenceType == otherStatMod.InfluenceType && this.InfluenceTarget == otherStatMod.InfluenceTarget;
    }


    /// <summary>
    /// Timed mods do not tick, so TickInterval is 0, and UniqueId is left null.
    /// </summary>
    public static StatModDefinition GetTimedModWithName(string statName, float value, float duration, StatModInfluenceType influenceType)
    {
        return new StatModDefinition()
        {
            StatName = statName,
            Value = value,
            Duration = duration,
            TickInterval = 0,
            Type = StatModType.Timed,
            InfluenceType = influenceType,
            InfluenceTarget = InfluenceTarget.Self
        };
    }

    /// <summary>
    /// Like the timed factory, but it stores the tick interval and uses the Ticking type.
    /// </summary>
    public static StatModDefinition GetTickingModWithName(string statName, float value, float duration, float tickInterval, StatModInfluenceType influenceType)
    {
        return new StatModDefinition()
        {
            StatName = statName,
            Value = value,
            Duration = duration,
            TickInterval = tickInterval,
            Type = StatModType.Ticking,
            InfluenceType = influenceType,
            InfluenceTarget = InfluenceTarget.Self
        };
    }

    /// <summary>
    /// Permanent mods carry neither a duration nor a tick interval, so both are set to 0.
    /// </summary>
    public static StatModDefinition GetPermamentModWithName(string statName, float value, StatModInfluenceType influenceType)
    {
        return new StatModDefinition()
        {
            StatName = statName,
            Value = value,
            Duration = 0,
            TickInterval = 0,
            Type = StatModType.Permanent,
            InfluenceType = influenceType,
            InfluenceTarget = InfluenceTarget.Self
        };
    }
}
