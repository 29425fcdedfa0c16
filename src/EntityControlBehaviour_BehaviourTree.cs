/*
 * Builds the behaviour tree named by BehaviourTreeId during setup and ticks it every update once
 * the entity is deployed and the behaviour is enabled. GetBehaviourTree maps each known id to a
 * new tree instance, while an unknown id logs an error and returns null. Disabling the behaviour
 * sets the model's action state to Idle.
 */
using UnityEngine;

public class EntityControlBehaviour_BehaviourTree : EntityBehaviourBase<EntityController>
{
    private const string LOG_TAG = "EntityControlBehaviour_BehaviourTree";

    public string BehaviourTreeId;
    private IBehaviourTree HandledBehaviourTree;
    private bool HandleTree;

    public override string BehaviourId
    {
        get
        {
            return EntityControlBehaviourIDs.BEHAVIOUR_TREE;
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        IBehaviourTree behaviourTree = GetBehaviourTree(BehaviourTreeId);
        // Setup is called on the returned tree directly, so BehaviourTreeId must match one of the
        // cases below.
        behaviourTree.Setup(Model.OwnEntity);

        HandledBehaviourTree = behaviourTree;
    }

    private IBehaviourTree GetBehaviourTree(string id)
    {
        switch (id)
        {
            case BehaviourTreeIDs.DUMMY_UNIT:
                return new DummyUnitBehaviourTree();

            case BehaviourTreeIDs.DUMMY_BUILDING:
                return new DummyBuildingBehaviourTree();

            case BehaviourTreeIDs.ARTILLERY:
                return new ArtilleryBehaviourTree();

            case BehaviourTreeIDs.ROCKET_TOWER:
                return new RocketTowerBehaviourTree();

            case BehaviourTreeIDs.CONQUEST_LASER_TOWER:
                return new ConquestLaserTowerBehaviourTree();

            case BehaviourTreeIDs.MECH:
                return new MechBehaviourTree();

            case BehaviourTreeIDs.MELEE_MECH:
                return new MeleeMechBehaviourTree();

            case BehaviourTreeIDs.MELEE_TROOPER:
                return new MeleeTrooperBehaviourTree();

            case BehaviourTreeIDs.THE_DARK_TOWER:
                return new TheDarkTowerBehaviourTree();
            case BehaviourTreeIDs.AT_BEHAVIOUR_TREE:
                return new ATBehaviourTree();

            // This case matches a literal string instead of a BehaviourTreeIDs constant.
            case "SamuraiBehavTree":
                return new SamuraiBehavTree();

            default:
                Debug.LogError("EntityControlBehaviour_BehaviourTree: Cannot find behaviour tree for Id: " + id);
                return null;
        }
    }

    protected override void HandleEntityDeployed()
    {
        // HandleTree stays false until deployment, so the tree is not ticked before then; dropping
        // the entity does not change it.
        HandleTree = true;
    }

    protected override void HandleEntityDropped()
    {
    }

    protected override void UpdateBehaviour()
    {
        if (!IsEnabled || !HandleTree) { return; }

        // Each tick runs the tree once per frame update.
        TickBehaviourTree();
    }

    private void TickBehaviourTree()
    {
        HandledBehaviourTree.TickBehaviour();
    }

    protected override void BehaviourDisabled()
    {
        // Resetting to Idle means a state set by the tree does not persist while the tree is not
        // ticked.
        Model.CurrentActionState = EntityActionState.Idle;
    }
}
