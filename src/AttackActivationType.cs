/// <summary>
/// What switches an entity's attacking on, per game mode (see GameModeToActivationTypeMapping).
/// </summary>
public enum AttackActivationType
{
    Always,
    OnDamageTaken,
    OnBaseTurretDestroyed,
    DamageTakenOrTowerDestroyed
}
