/// <summary>
/// Whether a weapon effect damages or heals. DAMAGE and HEAL are the same values under the names
/// the config reader uses.
/// </summary>
public enum WeaponEffectType
{
    Damage,
    HealDamage,
    DAMAGE = Damage,
    HEAL = HealDamage
}
