/*
 * Moves an entity toward waypoints by delegating to a GoToWaypointBehaviour implementation chosen
 * from MoveType, and for Hover also from the current match's game mode. Setup fills
 * GoToWaypointData, shares it with the implementation, and subscribes to action-state changes and
 * to the body relay's trigger-enter. Entering the Moving state or enabling the behaviour starts
 * movement. Touching a collider that carries a Waypoint forwards that waypoint, except while the
 * player holds the entity. Drop, deploy, update, destroy and unit destruction are forwarded too,
 * and subclasses set MoveType before calling base Setup.
 */
using System;
using UnityEngine;
using Warzone;
using Warzone.Systems;

public class EntityControlBehaviour_GoToWaypoint : EntityBehaviourBase<EntityController> {

    private const string LOG_TAG = "EntityControlBehaviour_GoToWaypoint";

    public enum GoToWaypointType {
        Ground,
        Flying,
        Hover
    }

    public GoToWaypointType MoveType;

    private GoToWaypointBehaviour BehaviourImplementation;

    /// <summary>
    /// Handed to the implementation in Setup; this class does not set TargetWaypoint itself.
    /// </summary>
    public GoToWaypointData SharedData;

    public class GoToWaypointData {
        public Waypoint TargetWaypoint;
        public Triggerable2DColliderRelay BodyColliderRelay;
        public EntityModel EntityModel;
    }

    public override string BehaviourId
    {
        get
        {
            return "GoToWaypoint";
        }
    }

    /// <summary>
    /// Looks the component up on every access; when it is missing, it logs an error and returns
    /// null.
    /// </summary>
    protected Triggerable2DColliderRelay BodyColliderRelay {
        get {
            Triggerable2DColliderRelay bodyTriggerable = Model.OwnEntity.GetComponent<Triggerable2DColliderRelay>();
            if (bodyTriggerable == null)
            {
                Debug.LogError("No triggerable collider relay present on entity body!");
                return null;
            }
            return bodyTriggerable;
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        SharedData = new GoToWaypointData();
        SharedData.BodyColliderRelay = BodyColliderRelay;
        SharedData.EntityModel = Model;

        Model.OnCurrentActionStateChanged += HandleCurrentActionStateChanged;

        // Without a relay there is no trigger subscription, so waypoints are never touched through
        // collisions.
        if (BodyColliderRelay != null)
        {
            BodyColliderRelay.OnTrigger2DColliderEnter += HandleTriggerableColliderHitBody;
        }

        // Must come after SharedData is filled, since the implementation receives it in its Setup.
        BehaviourImplementation = GetImplementationForType(MoveType);
        BehaviourImplementation.Setup(this,SharedData);

       
    }

    /// <summary>
    /// Ground uses path following and Flying targets the closest base building. Hover depends on
    /// the game mode: Conquest and Domination follow the path, OpenCombat and Siege target a
    /// building, and any other mode gets the empty behaviour with an exception-level log. An
    /// unknown move type also gets the empty behaviour.
    /// </summary>
    private GoToWaypointBehaviour GetImplementationForType(GoToWaypointType moveType)
    {
        switch (moveType)
        {
            case GoToWaypointType.Ground:
                {
                    return new GoToWaypointBehav_FollowPath();
                }
            case GoToWaypointType.Flying:
                {
                    return new GoToWaypointBehav_TargetClosestBaseBuilding();
                }
            case GoToWaypointType.Hover:
                {
                    switch (GameManager.Instance.CurrentMatchConfig.GameMode)
                    {
                        case GameMode.Conquest:
                        case GameMode.Domination:
                            {
                                return new GoToWaypointBehav_FollowPath();
                            }
                        case GameMode.OpenCombat:
                        case GameMode.Siege:
                            {
                                return new GoToWaypointBehav_TargetClosestBaseBuilding();
                            }
                        case GameMode.Random:
                        default:
                            {
                                PrintBehaviourMessage("Unhandled Game mode when resolving MoveType: " + moveType.ToString() + ". Setting behaviour to empty.", LogType.Exception);
                                return new GoToWaypointBehav_Empty();
                            }
                    }

                }
            default:
                {
                    PrintBehaviourMessage("Unhandled Move Type: " + moveType.ToString() + ". Setting behaviour to empty.", LogType.Exception);
                    return new GoToWaypointBehav_Empty();
                }
        }
    }

    protected override void HandleEntityDropped()
    {
        BehaviourImplementation.HandleEntityDropped();
    }

    protected override void HandleEntityDeployed()
    {
        BehaviourImplementation.HandleEntityDeployed();
    }

    private void HandleCurrentActionStateChanged(EntityActionState newState) {
        // While disabled, state changes are ignored, so entering Moving does not start movement.
        if (!IsEnabled) {
            return;
        }
        switch (newState) {
            case EntityActionState.Moving:
                {
                    StartMoving();
                    break;
                }
        }
    }

    protected override void UpdateBehaviour()
    {
        BehaviourImplementation.UpdateBehaviour();
    }

    protected virtual void StartMoving()
    {
        BehaviourImplementation.StartMoving();
    }

    protected virtual void StopMoving() {
        BehaviourImplementation.StopMoving();
    }

    /// <summary>
    /// Enabling starts movement whatever the current action state is.
    /// </summary>
    protected override void BehaviourEnabled()
    {
        StartMoving();
    }

    private void HandleTriggerableColliderHitBody(Collider2D collider) {
        // Waypoints touched while the player holds the entity are ignored.
        if (Model.CurrentActionState == EntityActionState.HeldByPlayer) {
            return;
        }
        Waypoint waypoint = collider.GetComponent<Waypoint>();
        if (waypoint != null) {
            HandleWaypointTouched(waypoint);
        }
    }

    protected virtual void HandleWaypointTouched(Waypoint waypoint) {
        BehaviourImplementation.HandleWaypointTouched(waypoint);
    }

    protected override void OnDestroyBehaviour()
    {
        Model.OnCurrentActionStateChanged -= HandleCurrentActionStateChanged;
        BehaviourImplementation.OnDestroyBehaviour();
    }

    /// <summary>
    /// Both this and OnDestroyBehaviour remove the state listener, so either end-of-life path stops
    /// movement from restarting.
    /// </summary>
    protected override void HandleUnitDesroyed(Entity obj)
    {
        Model.OnCurrentActionStateChanged -= HandleCurrentActionStateChanged;
        BehaviourImplementation.HandleUnitDesroyed();
    }
}
