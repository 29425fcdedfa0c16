/*
 * Overrides the base class's evaluation for a melee mech, checking enemy in range, aggro target, a
 * foreign entity to conquer and a move target in that order before falling back to Idle. Attacking
 * needs StopMoving, an idle animator and an aligned primary weapon, so the mech may hold
 * StopMoving for several ticks. Movement goes StartMoving then Moving, gated on the animator for
 * animated mechs, and aggro switches FollowPath and GoToWaypoint off while a move target switches
 * them back on.
 */
using UnityEngine;
using Warzone.Systems;

/// <summary>
/// Mech that uses melee weapons.
/// </summary>
public class MeleeMechBehaviourTree : UnitBehaviourBase
{
    public MeleeMechBehaviourTree()
    {
       
    }

    protected override void EvaluateDummyBehaviourTree()
    {
        if (this.Entity.Model.EnemyIsInRange())
        {
            // The first tick sets StopMoving; later ticks stay there until the animator is Idle
            // and AlignedToEnemy is true, so an idle animator with AlignedToEnemy false keeps
            // StopMoving.
            if (!EntityModelHasState(EntityActionState.Attacking))
            {
                if (!EntityModelHasState(EntityActionState.StopMoving))
                {
                    SetEntityModelState(EntityActionState.StopMoving);
                }
                else if (EntityModelHasState(EntityActionState.StopMoving))
                {
                    // wait till enemy is in front of the mech
                    if (AnimatorHasState(AnimatorState.Idle) && this.Entity.Model.PrimaryWeaponAttackHandler.AlignedToEnemy)
                    {
                        SetEntityModelState(EntityActionState.Attacking);
                    }
                }
            }
        }
        else if (this.Entity.Model.CurrentAggroTarget != null)
        {
            // An aggro target outranks conquering; of these three behaviours only Aggroable stays
            // on.
            if (this.Entity.Controller.HasBehaviour("Aggroable"))
                this.Entity.Controller.SetBehaviourActivation("Aggroable", true);

            if (this.Entity.Controller.HasBehaviour("FollowPath"))
                this.Entity.Controller.SetBehaviourActivation("FollowPath", false);
            if (this.Entity.Controller.HasBehaviour("GoToWaypoint"))
                this.Entity.Controller.SetBehaviourActivation("GoToWaypoint", false);

            if (this.Entity.Model.IsAnimated)
            {
                // StartMoving is set only from an idle animator, so an attack still playing delays
                // it; Moving follows in the same call once the animator reports Moving.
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
        // Handle conquering other target
        else if (this.Entity.Model.EntityToConquer != null && this.Entity.Model.EntityToConquer.Model.PlayerSlotBelongingTo != this.Entity.Model.PlayerSlotBelongingTo)
        {
            // The !Idle guard stops an already stopped mech from cycling back to StopMoving.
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
        // Handle Moving to Target
        else if (this.Entity.Model.MoveTarget != null)
        {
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
                // Non-animated mechs go straight to Moving.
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
