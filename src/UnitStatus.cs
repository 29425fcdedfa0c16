/// <summary>
/// Unit roles and spell kinds; None comes last, so it is 11, not 0.
/// </summary>
public enum UnitStatus
{
    Defence,
    Spawning,
    Attacking,
    Normal,
    Tank,
    Spell,
    AttackSpell,
    SlowSpell,
    ShieldDome,
    DropSpell,
    Support,
    None
}
