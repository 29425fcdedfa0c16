/// <summary>
/// Ids that EntityControlBehaviour_BehaviourTree.BehaviourTreeId names its tree with: the tree's
/// class name, as for "SamuraiBehavTree".
/// </summary>
public static class BehaviourTreeIDs
{
    public const string DUMMY_UNIT = "DummyUnitBehaviourTree";
    public const string DUMMY_BUILDING = "DummyBuildingBehaviourTree";
    public const string ARTILLERY = "ArtilleryBehaviourTree";
    public const string ROCKET_TOWER = "RocketTowerBehaviourTree";
    public const string CONQUEST_LASER_TOWER = "ConquestLaserTowerBehaviourTree";
    public const string MECH = "MechBehaviourTree";
    public const string MELEE_MECH = "MeleeMechBehaviourTree";
    public const string MELEE_TROOPER = "MeleeTrooperBehaviourTree";
    public const string THE_DARK_TOWER = "TheDarkTowerBehaviourTree";
    public const string AT_BEHAVIOUR_TREE = "ATBehaviourTree";
}
