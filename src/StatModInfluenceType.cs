/// <summary>
/// How a stat mod changes its stat: added to it, or multiplied in after every addition.
/// </summary>
public enum StatModInfluenceType
{
    Additional,
    Multiplicative
}
