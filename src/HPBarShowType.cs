/// <summary>
/// When an entity's health bar is created.
/// </summary>
public enum HPBarShowType
{
    AfterDrop,
    OnDamage
}
