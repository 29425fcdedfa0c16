/*
 * A waypoint strategy that does nothing. Every GoToWaypointBehaviour member is overridden with an
 * empty body, so an entity using it never picks a target or sets a move target, and it ignores
 * deploy, drop, waypoint and destruction events.
 */
using UnityEngine;

public class GoToWaypointBehav_Empty : GoToWaypointBehaviour
{
    #region Construction

    public GoToWaypointBehav_Empty()
    {
    }

    #endregion

    #region Implementation of GoToWaypointBehaviour

    public override void FindTargetAndTraversal()
    {
    }

    public override void HandleEntityDeployed()
    {
    }

    public override void HandleEntityDropped()
    {
    }

    public override void HandleReachedTarget()
    {
    }

    public override void HandleUnitDesroyed()
    {
    }

    public override void HandleWaypointTouched(Waypoint waypoint)
    {
    }

    public override void OnDestroyBehaviour()
    {
    }

    public override void StartMoving()
    {
    }

    public override void StopMoving()
    {
    }

    public override void UpdateBehaviour()
    {
    }

    #endregion
}
