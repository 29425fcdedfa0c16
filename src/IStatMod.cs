using System;

/// <summary>
/// One active stat modifier held by a StatModSystem.
/// </summary>
public interface IStatMod
{
    event Action<IStatMod> OnTick;
    event Action<IStatMod> OnExpired;

    string StatName { get; }
    float Value { get; }
    StatModType Type { get; }
    StatModDefinition Definition { get; }
    OriginDefinition Origin { get; }

    void Setup(StatModDefinition definition, OriginDefinition origin);
    bool MatchesStatModDefinition(StatModDefinition definition);
    void UpdateStatMod();
}
