/// <summary>
/// BehaviourId of the entity control behaviours that others look up by id.
/// </summary>
public static class EntityControlBehaviourIDs
{
    public const string ADD_STAT_MOD = "AddStatMod";
    public const string AGGROABLE = "Aggroable";
    public const string ATTACKING = "Attacking";
    public const string AURA = "Aura";
    public const string BEHAVIOUR_TREE = "BehaviourTree";
    public const string RECOVER_SHIELD = "RecoverShield";
}
