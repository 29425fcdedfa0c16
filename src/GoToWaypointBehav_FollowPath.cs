/*
 * Moves an entity along a waypoint path that is computed when the entity is dropped. It resolves
 * the model's MoveTarget to its nearest waypoint and stores that in the shared data. It then finds
 * the drop zone that contains, or is nearest to, the entity, and takes that zone's shortest path
 * for the entity's player, starting from the initial waypoint closest to the entity. PathToTarget
 * is used front-first: its head is the current move target. Touching the head removes it, and an
 * empty path ends movement and disables the owning behaviour. Deployment does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoToWaypointBehav_FollowPath : GoToWaypointBehaviour
{
    #region Construction

    public GoToWaypointBehav_FollowPath()
    {
    }

    #endregion

    #region Finding Path Implementation

    public List<Waypoint> PathToTarget { get; set; }

    /// <summary>
    /// The head of the path is the current target. It is null when the path is null or empty, and
    /// that null is used as the signal that the path is finished.
    /// </summary>
    public Waypoint CurrentWPTarget
    {
        get
        {
            if (PathToTarget != null && PathToTarget.Count > 0)
            {
                return PathToTarget[0];
            }
            return null;
        }
    }

    public override void FindTargetAndTraversal()
    {
        if (EntityModel.MoveTarget == null)
        {
            // Without a MoveTarget, the method logs and returns, leaving PathToTarget and
            // TargetWaypoint as they were.
            Debug.LogError("GoToWaypointBehav_FollowPath: No move-target specified in model! Can't find path without goal.");
            return;
        }
        Waypoint closestWPToTarget = WaypointHandler.Instance.FindClosestWaypoint(EntityModel.MoveTarget.transform.position);
        SharedData.TargetWaypoint = closestWPToTarget;
        List<Waypoint> path = FindPathToTargetWaypoint(SharedData.TargetWaypoint);
        PathToTarget = path;
    }

    private List<Waypoint> FindPathToTargetWaypoint(Waypoint targetWaypoint)
    {
        DropZone zoneDroppedIn = GetZoneDroppedIn();
        if (zoneDroppedIn == null)
        {
            Debug.LogError("GoToWaypointBehav_FollowPath: Couldn't find zone entity dropped in!");
            // An empty list rather than null keeps CurrentWPTarget null, so StartMoving sets no
            // move target.
            return new List<Waypoint>();
        }
        List<Waypoint> playerInitialWps = zoneDroppedIn.GetInitialWaypointsForPlayer(EntityModel.PlayerSlotBelongingTo);

        Waypoint closestInitialWaypoint = WaypointHandler.Instance.FindClosestInitialWaypoint(EntityModel.OwnEntity.transform.position, playerInitialWps);

        List<Waypoint> shortestPath = zoneDroppedIn.GetShortestPathForWaypointForPlayer(EntityModel.PlayerSlotBelongingTo, closestInitialWaypoint);
        return shortestPath;
    }

    /// <summary>
    /// Works in two passes. The first returns the first zone whose collider bounds contain the
    /// entity. Failing that, the second returns the zone whose bounds are closest to the entity.
    /// For example, with zone A's bounds 4 units away and zone B's 7 units away, A is returned. The
    /// result is null only when no zone has a collider.
    /// </summary>
    private DropZone GetZoneDroppedIn()
    {
        foreach (DropZone dropZone in Level.Instance.DropZones)
        {
            //Safeguard
            if(dropZone.Collider == null)
                continue;
            
            if (dropZone.Collider.bounds.Contains(EntityModel.OwnEntity.transform.position.ToVector2()))
            {
                return dropZone;
            }
        }


        DropZone closestDropZone = null;
        // Starting at Infinity means the first zone with a collider always becomes the initial
        // candidate.
        float shortestDistance = Mathf.Infinity;


        foreach (DropZone dropZone in Level.Instance.DropZones)
        {
            //Safeguard
            if (dropZone.Collider == null)
                continue;

            Vector3 closestPoint = dropZone.Collider.bounds.ClosestPoint(EntityModel.OwnEntity.transform.position);
            Vector3 vectorToZone = closestPoint - EntityModel.OwnEntity.transform.position;
            float distanceToZone = vectorToZone.magnitude;
            if (distanceToZone < shortestDistance)
            {
                shortestDistance = distanceToZone;
                closestDropZone = dropZone;
            }
        }
        return closestDropZone;
    }


    #endregion

    #region Handling Moving Along Path

    public override void HandleEntityDeployed()
    {
    }

    public override void HandleEntityDropped()
    {
        FindTargetAndTraversal();
        StartMoving();
    }

    public override void HandleWaypointTouched(Waypoint waypoint)
    {
        // Only the current head counts, so waypoints further along the path are ignored until they
        // become the head, and the path must be followed in order.
        if (waypoint == CurrentWPTarget)
        {
            HandleCurrentWPTargetReached();
        }
    }

    private void HandleCurrentWPTargetReached()
    {
        // Removes the reached head. For example, with a path of [A, B], touching A leaves [B] and
        // retargets to B, and touching B empties the path and finishes.
        PathToTarget.RemoveAt(0);
        if (CurrentWPTarget == null)
        {
            HandleReachedTarget();
        }
        else
        {
            HandleReachedInBetweenWaypoint();
        }
    }

    private void HandleReachedInBetweenWaypoint()
    {
        EntityModel.CurrentMoveTarget = CurrentWPTarget.gameObject;
    }


    public override void HandleReachedTarget()
    {
        EntityModel.CurrentMoveTarget = null;
        EntityModel.MoveTarget = null;
        // Disabling the owning behaviour makes UpdateBehaviour return early, so the move target is
        // no longer reasserted.
        GoToWaypointBaseBehaviour.SetEnabled(false);
    }

    #endregion

    #region Stopping

    public override void HandleUnitDesroyed()
    {
    }

    public override void OnDestroyBehaviour()
    {
    }

    #endregion

    #region Implementation of GoToWaypointBehaviour

    public override void StartMoving()
    {
        // StartMoving recomputes the path itself before aiming at its head.
        FindTargetAndTraversal();
        if (CurrentWPTarget != null)
        {
            EntityModel.CurrentMoveTarget = CurrentWPTarget.gameObject;
        }
    }

    public override void UpdateBehaviour()
    {
        // While the owning behaviour is enabled, each update reasserts the head as
        // CurrentMoveTarget. A StopMoving call therefore lasts only until the next update.
        if (!GoToWaypointBaseBehaviour.IsEnabled)
            return;
        if (CurrentWPTarget != null)
        {
            EntityModel.CurrentMoveTarget = CurrentWPTarget.gameObject;
        }
    }

    public override void StopMoving()
    {
        EntityModel.CurrentMoveTarget = null;
    }

    #endregion
}
