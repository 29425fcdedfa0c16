/// <summary>
/// Where an aura puts a stat mod: on the entity's model or on each of its attack handlers.
/// </summary>
public enum StatModTargetType
{
    Model,
    AttackHandlers
}
