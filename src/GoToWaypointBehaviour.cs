/// <summary>
/// Abstract strategy for how an entity moves toward waypoints, owned by
/// EntityControlBehaviour_GoToWaypoint. Setup must be called first: it stores the owning behaviour
/// and the shared GoToWaypointData. EntityModel reads the model from that shared data and returns
/// null before Setup. Subclasses implement targeting, movement and event handling, while the
/// destruction hooks do nothing by default.
/// </summary>
public abstract class GoToWaypointBehaviour
{
    #region Model Setter/Getter

    protected EntityControlBehaviour_GoToWaypoint GoToWaypointBaseBehaviour;
    protected EntityControlBehaviour_GoToWaypoint.GoToWaypointData SharedData;

    protected EntityModel EntityModel
    {
        get
        {
            if (SharedData == null)
                return null;
            return SharedData.EntityModel;
        }
    }

    public virtual void Setup(EntityControlBehaviour_GoToWaypoint goToWaypointBaseBehaviour,
        EntityControlBehaviour_GoToWaypoint.GoToWaypointData sharedData)
    {
        GoToWaypointBaseBehaviour = goToWaypointBaseBehaviour;
        SharedData = sharedData;
    }

    #endregion

    #region Moving

    public abstract void UpdateBehaviour();

    public abstract void StartMoving();

    public abstract void StopMoving();

    public abstract void FindTargetAndTraversal();

    public abstract void HandleWaypointTouched(Waypoint waypoint);

    public abstract void HandleReachedTarget();

    public abstract void HandleEntityDropped();

    public abstract void HandleEntityDeployed();

    #endregion

    #region Stopping

    public virtual void HandleUnitDesroyed()
    {
    }

    public virtual void OnDestroyBehaviour()
    {
    }

    #endregion

}
