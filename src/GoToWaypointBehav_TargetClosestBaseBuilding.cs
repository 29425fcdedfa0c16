/*
 * Sends an entity toward the closest base building of the opposing player and picks a new building
 * after each arrival or destruction. On deployment it records the entity's id and Photon view id,
 * chooses a building, subscribes to that building's OnDestroyed, and stores the waypoint nearest
 * the building as the shared target waypoint. StartMoving and each update copy that waypoint into
 * CurrentMoveTarget. When the opponent has no base entities left, targeting is cleared and the
 * owning behaviour is disabled. Cleanup removes the destruction subscription.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoToWaypointBehav_TargetClosestBaseBuilding : GoToWaypointBehaviour
{
    public Entity TargetedBaseBuilding;
    private bool HandledDestroy = false;
    public string stashedEntityId;
    public int stashedPhotonId;
    public override void FindTargetAndTraversal()
    {
        if (EntityModel == null)
        {
            Debug.LogWarning("Model of " + stashedPhotonId + "/" + stashedEntityId + " is null!");
            return;
        }
        // The opponent is the player in the enemy slot of the entity's own slot.
        Player opponent = Level.Instance.GetPlayerForSlot(Player.GetEnemySlotForSlot(EntityModel.PlayerSlotBelongingTo));
        if (opponent.BaseEntitites == null || opponent.BaseEntitites.Count == 0)
        {
            SharedData.TargetWaypoint = null;
            // Unsubscribes before dropping the reference, so the old building no longer calls back
            // into this strategy.
            if (TargetedBaseBuilding != null && TargetedBaseBuilding.Model != null)
                TargetedBaseBuilding.Model.OnDestroyed -= HandleCurrentlyTargetedBuildingDestroyed;
            TargetedBaseBuilding = null;
            EntityModel.CurrentMoveTarget = null;
            EntityModel.MoveTarget = null;
            GoToWaypointBaseBehaviour.SetEnabled(false);
        }
        else
        {
            // The current target is excluded. After arriving at one building's waypoint, the next
            // pick is therefore a different building: with buildings 5 and 9 units away while
            // targeting the 5-unit one, the 9-unit one is chosen.
            TargetedBaseBuilding = FindClosestBaseBuildingOfPlayer(opponent);
            if (TargetedBaseBuilding == null)
            {
                Debug.LogWarning("Couldnt find any base building to target!");
                // In this case TargetedBaseBuilding is null and SharedData.TargetWaypoint keeps
                // its previous value.
                return;
            }

            TargetedBaseBuilding.Model.OnDestroyed += HandleCurrentlyTargetedBuildingDestroyed;
            // Arrival is judged at the waypoint nearest the building, not at the building itself.
            SharedData.TargetWaypoint = WaypointHandler.Instance.FindClosestWaypoint(TargetedBaseBuilding.transform.position);
        }
    }

    private void HandleCurrentlyTargetedBuildingDestroyed(Entity entity)
    {
        // The handler is removed from the destroyed building before retargeting subscribes to the
        // next one.
        entity.Model.OnDestroyed -= HandleCurrentlyTargetedBuildingDestroyed;
        FindTargetAndTraversal();
        StartMoving();
    }

    private Entity FindClosestBaseBuildingOfPlayer(Player player)
    {

        List<Entity> possibleBaseBuildings = new List<Entity>();
        player.BaseEntitites.ForEach(x =>
        {
            if(x != TargetedBaseBuilding)
                possibleBaseBuildings.Add(x);
        });

        // Picks the candidate with the smallest straight-line distance between its transform and
        // the entity's.
        Entity entityToTarget = possibleBaseBuildings
            .GetElementWithLowestValue(
                x => Vector3.Distance(x.transform.position, EntityModel.OwnEntity.transform.position));
        return entityToTarget;
    }

    public override void UpdateBehaviour()
    {
        if (!GoToWaypointBaseBehaviour.IsEnabled)
            return;
        if (SharedData.TargetWaypoint != null)
        {
            EntityModel.CurrentMoveTarget = SharedData.TargetWaypoint.gameObject;
        }
    }

    public override void HandleWaypointTouched(Waypoint waypoint)
    {
        if (SharedData.TargetWaypoint == waypoint)
        {
            HandleReachedTarget();
        }
    }

    public override void HandleReachedTarget()
    {
        Cleanup();
        FindTargetAndTraversal();
    }

    public override void HandleEntityDeployed()
    {
        // These ids are stored so the null-model warning in FindTargetAndTraversal can still name
        // the entity.
        stashedEntityId = EntityModel.OwnEntity.EntityId;
        stashedPhotonId = EntityModel.OwnEntity.photonView.viewID;
        FindTargetAndTraversal();
        StartMoving();
    }

    /// <summary>
    /// Dropping does nothing here, because movement starts on deployment.
    /// </summary>
    public override void HandleEntityDropped()
    {
    }

    public override void StartMoving()
    {
        if (SharedData.TargetWaypoint != null)
        {
            EntityModel.CurrentMoveTarget = SharedData.TargetWaypoint.gameObject;
        }
    }

    public override void StopMoving()
    {
        EntityModel.CurrentMoveTarget = null;
    }

    public override void HandleUnitDesroyed()
    {
        Cleanup();

    }

    public override void OnDestroyBehaviour()
    {
        Cleanup();
    }

    private void Cleanup()
    {
        // Only the current target's subscription is removed. The reference is kept, which is why a
        // retarget after arrival can exclude it.
        if (TargetedBaseBuilding != null)
            TargetedBaseBuilding.Model.OnDestroyed -= HandleCurrentlyTargetedBuildingDestroyed;
    }
}
