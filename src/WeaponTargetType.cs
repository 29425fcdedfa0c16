/// <summary>
/// Which side's units a weapon targets. Parsed by name from unitData.weaponTargetType.
/// </summary>
public enum WeaponTargetType
{
    EnemyUnits,
    OwnUnits
}
