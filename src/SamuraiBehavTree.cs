/*
 * Samurai unit tree run by UnitBehaviourBase.TickBehaviour, which has already handled held units
 * and match end. Goals are checked in order: an enemy in range, a ready dash, an aggro target, an
 * entity owned by another player slot to conquer, a move target, else idle. The Dashing and
 * ReadyForDash flags come from the model's GenericData, and the aggro, conquer and animated move
 * branches fire a StopAttacking generic event.
 */
using UnityEngine;

public class SamuraiBehavTree : UnitBehaviourBase
{
    protected override void EvaluateDummyBehaviourTree()
    {
        if (Entity.Model.EnemyIsInRange())
        {
            // While the Dashing flag is set, an enemy in range leaves the state untouched.
            if (Entity.Model.GenericData.GetBool("Dashing"))
                return;

            // Attacking takes two ticks: StopMoving first, then Attacking once the animator is
            // Idle.
            if (!EntityModelHasState(EntityActionState.Attacking))
            {
                if (!EntityModelHasState(EntityActionState.StopMoving))
                    SetEntityModelState(EntityActionState.StopMoving);
                else if (EntityModelHasState(EntityActionState.StopMoving) && AnimatorHasState(AnimatorState.Idle))
                    SetEntityModelState(EntityActionState.Attacking);
            }
        }
        else if (Entity.Model.GenericData.GetBool("ReadyForDash"))
        {
            // The branch is skipped only while the model is in Dashing and the Dashing flag is
            // true. Otherwise it stops, then sets Dashing once the animator is Idle; if the flag
            // is still false after that, the next tick sets StopMoving again.
            if (!EntityModelHasState(EntityActionState.Dashing) || Entity.Model.GenericData.GetBool("Dashing") == false) //Set Dash in StateMachineBehaviour
            {
                if (!EntityModelHasState(EntityActionState.StopMoving))
                    SetEntityModelState(EntityActionState.StopMoving);
                else if (EntityModelHasState(EntityActionState.StopMoving) && AnimatorHasState(AnimatorState.Idle))
                    SetEntityModelState(EntityActionState.Dashing);
            }
        }
        else if (Entity.Model.CurrentAggroTarget != null)
        {
            // StopAttacking is fired on every tick spent chasing the aggro target, before the path
            // behaviours are switched off in favour of Aggroable.
            Entity.Model.FireGenericEvent("StopAttacking", null);

            if (Entity.Controller.HasBehaviour("Aggroable"))
                Entity.Controller.SetBehaviourActivation("Aggroable", true);

            if (Entity.Controller.HasBehaviour("FollowPath"))
                Entity.Controller.SetBehaviourActivation("FollowPath", false);
            if (Entity.Controller.HasBehaviour("GoToWaypoint"))
                Entity.Controller.SetBehaviourActivation("GoToWaypoint", false);

            if (Entity.Model.IsAnimated)
            {
                // StartMoving is entered only from an Idle animator, and Moving only once the
                // animator reports Moving.
                if ((Entity.Model.CurrentActionState != EntityActionState.StartMoving) && Entity.Model.AnimatorState == AnimatorState.Idle && Entity.Model.CurrentActionState != EntityActionState.Moving)
                    Entity.Model.CurrentActionState = EntityActionState.StartMoving;

                if ((Entity.Model.CurrentActionState == EntityActionState.StartMoving) && (Entity.Model.AnimatorState == AnimatorState.Moving))
                    Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
            else
            {
                if (Entity.Model.CurrentActionState != EntityActionState.Moving)
                    Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
        }
        else if (Entity.Model.EntityToConquer != null && Entity.Model.EntityToConquer.Model.PlayerSlotBelongingTo != Entity.Model.PlayerSlotBelongingTo)
        {
            // With an enemy-owned EntityToConquer the unit stops attacking, stops moving, and
            // idles once the animator is Idle.
            Entity.Model.FireGenericEvent("StopAttacking", null);

            if (!EntityModelHasState(EntityActionState.Idle))
            {
                if (!EntityModelHasState(EntityActionState.StopMoving))
                    SetEntityModelState(EntityActionState.StopMoving);
                else if (EntityModelHasState(EntityActionState.StopMoving) && AnimatorHasState(AnimatorState.Idle))
                    SetEntityModelState(EntityActionState.Idle);
            }
        }
        else if (Entity.Model.MoveTarget != null)
        {
            if (Entity.Controller.HasBehaviour("FollowPath"))
                Entity.Controller.SetBehaviourActivation("FollowPath", true);
            if (Entity.Controller.HasBehaviour("GoToWaypoint"))
                Entity.Controller.SetBehaviourActivation("GoToWaypoint", true);

            if (Entity.Model.IsAnimated)
            {
                // In this branch StopAttacking is fired only for animated units.
                Entity.Model.FireGenericEvent("StopAttacking", null);

                if (Entity.Model.CurrentActionState != EntityActionState.StartMoving && Entity.Model.AnimatorState == AnimatorState.Idle && Entity.Model.CurrentActionState != EntityActionState.Moving)
                    Entity.Model.CurrentActionState = EntityActionState.StartMoving;

                if ((Entity.Model.CurrentActionState == EntityActionState.StartMoving) && (Entity.Model.AnimatorState == AnimatorState.Moving))
                    Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
            else
            {
                if (Entity.Model.CurrentActionState != EntityActionState.Moving)
                    Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
        }
        else
        {
            if (Entity.Model.CurrentActionState != EntityActionState.Idle)
                Entity.Model.CurrentActionState = EntityActionState.Idle;
        }
    }
}
