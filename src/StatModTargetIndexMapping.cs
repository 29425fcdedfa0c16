using System;

/// <summary>
/// An aura entry: which of the entity's StatModEffects (by index) goes where.
/// </summary>
[Serializable]
public class StatModTargetIndexMapping
{
    public StatModTargetType StatModTarget;
    public int StatModIndex;
}
