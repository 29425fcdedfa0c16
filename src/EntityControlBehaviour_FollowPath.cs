/*
 * A GoToWaypoint behaviour fixed to the Ground move type, which selects the path-following
 * implementation.
 */
using UnityEngine;
using Warzone;
using Warzone.Systems;

public class EntityControlBehaviour_FollowPath : EntityControlBehaviour_GoToWaypoint {

    public override string BehaviourId
    {
        get
        {
            return "FollowPath";
        }
    }

    protected override void Setup(EntityModel model, EntityController controller)
    {
        // Set before base.Setup because the base chooses its implementation from MoveType there.
        MoveType = GoToWaypointType.Ground;
        base.Setup(model, controller);
    }
}
