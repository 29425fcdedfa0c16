/// <summary>
/// None is 0, the default value; CopyLastCard implicitly takes 1.
/// </summary>
public enum InHandAbilityType
{
    None = 0,
    CopyLastCard
}
