/*
 * Overrides the base class's evaluation to set a generic unit's action state from its model.
 * Priority runs: enemy in range, aggro target, a foreign entity to conquer, move target, else
 * Idle; a branch runs only when every one above it fails. Animated units pass through StopMoving
 * or StartMoving and wait on the animator before their final state, while non-animated units jump
 * straight to it. Three path behaviours, GotoClosestBaseBuilding among them, go off for aggro and
 * on for a move target.
 */
using UnityEngine;

public class DummyUnitBehaviourTree : UnitBehaviourBase
{
    #region Constructors
    public DummyUnitBehaviourTree()
    {

    }
    #endregion

    protected override void EvaluateDummyBehaviourTree()
    {
        if (this.Entity.Model.EnemyIsInRange())
        {
            // Animated units need at least two ticks: StopMoving first, then Attacking once the
            // animator reports Idle.
            if (this.Entity.Model.IsAnimated)
            {
                if (!EntityModelHasState(EntityActionState.Attacking))
                {
                    if (!EntityModelHasState(EntityActionState.StopMoving))
                    {
                        SetEntityModelState(EntityActionState.StopMoving);
                    }
                    else if (EntityModelHasState(EntityActionState.StopMoving) && AnimatorHasState(AnimatorState.Idle))
                    {
                        SetEntityModelState(EntityActionState.Attacking);
                    }
                }
            }
            else
            {
                // Non-animated units skip StopMoving and attack at once.
                if (this.Entity.Model.CurrentActionState != EntityActionState.Attacking)
                    this.Entity.Model.CurrentActionState = EntityActionState.Attacking;
            }
        }
        else if (this.Entity.Model.CurrentAggroTarget != null)
        {
            // In this class only the move-target branch turns these path behaviours back on.
            if (this.Entity.Controller.HasBehaviour("Aggroable"))
                this.Entity.Controller.SetBehaviourActivation("Aggroable", true);

            if (this.Entity.Controller.HasBehaviour("FollowPath"))
                this.Entity.Controller.SetBehaviourActivation("FollowPath", false);
            if (this.Entity.Controller.HasBehaviour("GoToWaypoint"))
                this.Entity.Controller.SetBehaviourActivation("GoToWaypoint", false);
            if (this.Entity.Controller.HasBehaviour("GotoClosestBaseBuilding"))
                this.Entity.Controller.SetBehaviourActivation("GotoClosestBaseBuilding", false);

            if (this.Entity.Model.IsAnimated)
            {
                // StartMoving is set only from an idle animator, so a unit still playing an attack
                // animation keeps its state until a later tick; once it is set, Moving follows in
                // the same call if the animator already reports Moving.
                if (this.Entity.Model.CurrentActionState != EntityActionState.StartMoving
                    && this.Entity.Model.AnimatorState == AnimatorState.Idle
                    && this.Entity.Model.CurrentActionState != EntityActionState.Moving)
                    this.Entity.Model.CurrentActionState = EntityActionState.StartMoving;

                if (this.Entity.Model.CurrentActionState == EntityActionState.StartMoving && this.Entity.Model.AnimatorState == AnimatorState.Moving)
                    this.Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
            else
            {
                // Without animation there is no StartMoving step.
                if (this.Entity.Model.CurrentActionState != EntityActionState.Moving)
                    this.Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
        }
        else if (this.Entity.Model.EntityToConquer != null && this.Entity.Model.EntityToConquer.Model.PlayerSlotBelongingTo != this.Entity.Model.PlayerSlotBelongingTo)
        {
            // Animated units are sent to StopMoving, and from StopMoving to Idle once the animator
            // reports Idle.
            if (this.Entity.Model.IsAnimated)
            {
                if (!EntityModelHasState(EntityActionState.StopMoving))
                {
                    SetEntityModelState(EntityActionState.StopMoving);
                }
                else if (EntityModelHasState(EntityActionState.StopMoving) && AnimatorHasState(AnimatorState.Idle))
                {
                    SetEntityModelState(EntityActionState.Idle);
                }
            }
            else
            {
                if (this.Entity.Model.CurrentActionState != EntityActionState.Idle)
                    this.Entity.Model.CurrentActionState = EntityActionState.Idle;
            }
        }
        // Handle Moving after CurrentAggroTarget
        else if (this.Entity.Model.MoveTarget != null)
        {
            // Same movement steps as the aggro branch, but the three path behaviours are switched
            // on here.
            if (this.Entity.Controller.HasBehaviour("FollowPath"))
                this.Entity.Controller.SetBehaviourActivation("FollowPath", true);
            if (this.Entity.Controller.HasBehaviour("GoToWaypoint"))
                this.Entity.Controller.SetBehaviourActivation("GoToWaypoint", true);
            if (this.Entity.Controller.HasBehaviour("GotoClosestBaseBuilding"))
                this.Entity.Controller.SetBehaviourActivation("GotoClosestBaseBuilding", true);

            if (this.Entity.Model.IsAnimated)
            {
                if (this.Entity.Model.CurrentActionState != EntityActionState.StartMoving
                    && this.Entity.Model.AnimatorState == AnimatorState.Idle
                    && this.Entity.Model.CurrentActionState != EntityActionState.Moving)
                    this.Entity.Model.CurrentActionState = EntityActionState.StartMoving;

                if (this.Entity.Model.CurrentActionState == EntityActionState.StartMoving && this.Entity.Model.AnimatorState == AnimatorState.Moving)
                    this.Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
            else
            {
                if (this.Entity.Model.CurrentActionState != EntityActionState.Moving)
                    this.Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
        }
        else
        {
            // Reached with no enemy in range and no aggro, conquest or move target.
            if (this.Entity.Model.CurrentActionState != EntityActionState.Idle)
                this.Entity.Model.CurrentActionState = EntityActionState.Idle;
        }
    }
}
