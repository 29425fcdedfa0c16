/*
 * A GoToWaypoint behaviour fixed to the Flying move type, which selects the closest-base-building
 * implementation.
 */
using UnityEngine;
using Warzone;
using Warzone.Systems;

public class EntityControlBehaviour_GotoClosestBaseBuilding : EntityControlBehaviour_GoToWaypoint{

    public override string BehaviourId
    {
        get
        {
            return "GotoClosestBaseBuilding";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        // Set before base.Setup because the base chooses its implementation from MoveType there.
        MoveType = GoToWaypointType.Flying;
        base.Setup(model, behaviourHandler);
    }
}
