using System;

/// <summary>
/// A match rule as set in the level: the condition and the two reference values handed to it.
/// </summary>
[Serializable]
public class MatchConditionDefinition
{
    public MatchConditionType ConditionType;
    public int ReferenceValue1;
    public int ReferenceValue2;
}
