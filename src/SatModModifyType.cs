/// <summary>
/// Whether an aura adds its stat mods to an entity or takes them away.
/// </summary>
public enum SatModModifyType
{
    Add,
    Remove
}
