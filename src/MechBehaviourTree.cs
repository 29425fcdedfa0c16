/*
 * Overrides the base class's evaluation to set a mech's action state, with priority enemy in
 * range, aggro target, a foreign entity to conquer, move target, else Idle. Unlike the generic
 * unit tree, stopping to attack or to conquer always goes through StopMoving and an idle animator
 * without an IsAnimated check, and conquering stops at Idle. Movement uses StartMoving then Moving
 * for animated mechs, gated on the animator, and FollowPath and GoToWaypoint go off for aggro and
 * on for a move target.
 */
using UnityEngine;

public class MechBehaviourTree :  UnitBehaviourBase
{
    public MechBehaviourTree()
    {

    }

    protected override void EvaluateDummyBehaviourTree()
    {
        if (this.Entity.Model.EnemyIsInRange())
        {
            // Needs at least two ticks: a Moving mech with an idle animator is StopMoving after
            // one tick and Attacking after the next.
            if (!EntityModelHasState(EntityActionState.Attacking))
            {
                if (!EntityModelHasState(EntityActionState.StopMoving))
                {
                    SetEntityModelState(EntityActionState.StopMoving);
                }
                else if (EntityModelHasState(EntityActionState.StopMoving))
                {
                    if (AnimatorHasState(AnimatorState.Idle))
                    {
                        SetEntityModelState(EntityActionState.Attacking);
                    }
                }
            }
        }
        else if (this.Entity.Model.CurrentAggroTarget != null)
        {
            if (this.Entity.Controller.HasBehaviour("Aggroable"))
                this.Entity.Controller.SetBehaviourActivation("Aggroable", true);

            if (this.Entity.Controller.HasBehaviour("FollowPath"))
                this.Entity.Controller.SetBehaviourActivation("FollowPath", false);
            if (this.Entity.Controller.HasBehaviour("GoToWaypoint"))
                this.Entity.Controller.SetBehaviourActivation("GoToWaypoint", false);

            if (this.Entity.Model.IsAnimated)
            {
                // StartMoving waits for an idle animator, so a mech still in an attack animation
                // keeps its state; Moving follows in the same call once the animator reports
                // Moving.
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
        else if (this.Entity.Model.EntityToConquer != null && this.Entity.Model.EntityToConquer.Model.PlayerSlotBelongingTo != this.Entity.Model.PlayerSlotBelongingTo)
        {
            // The !Idle guard keeps a mech that has already stopped from being sent back to
            // StopMoving while the conquest lasts.
            if (!EntityModelHasState(EntityActionState.Idle))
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
        }
        // Handle Moving after CurrentAggroTarget
        else if (this.Entity.Model.MoveTarget != null)
        {
            // In this class only this branch turns the path behaviours back on after an aggro
            // target has switched them off.
            if (this.Entity.Controller.HasBehaviour("FollowPath"))
                this.Entity.Controller.SetBehaviourActivation("FollowPath", true);
            if (this.Entity.Controller.HasBehaviour("GoToWaypoint"))
                this.Entity.Controller.SetBehaviourActivation("GoToWaypoint", true);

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
            // Default when none of the branches above applies.
            if (this.Entity.Model.CurrentActionState != EntityActionState.Idle)
                this.Entity.Model.CurrentActionState = EntityActionState.Idle;
        }
    }
}
