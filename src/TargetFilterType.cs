/// <summary>
/// How a weapon's TargetFilter list of entity ids is applied.
/// </summary>
public enum TargetFilterType
{
    AllowOnly,
    Exclude
}
