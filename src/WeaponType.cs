/// <summary>
/// A weapon's slot on its entity. None matches every weapon where it is used as a filter.
/// </summary>
public enum WeaponType
{
    None,
    Primary,
    Secondary
}
