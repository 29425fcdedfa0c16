/*
 * Per-tick state machine for a melee unit that picks one goal in priority order (an enemy in
 * range, an aggro target, an entity owned by another player slot to conquer, a move target, else
 * idling) and steps the model's action state towards it. Several transitions take two ticks
 * because they wait on the animator, for example StopMoving first and Attacking only once the
 * animator reports Idle. Setup must be given the entity before TickBehaviour is called.
 */
using UnityEngine;

public class MeleeTrooperBehaviourTree : IBehaviourTree
{
    private Entity Entity;

    public void Setup(Entity entity)
    {
        Entity = entity;
    }

    public void TickBehaviour()
    {
        EvaluateDummyBehaviourTree();
    }

    private void EvaluateDummyBehaviourTree()
    {
        //Don't update anything for units which are held by the player
        if (Entity.Model.CurrentActionState == EntityActionState.HeldByPlayer)
            return;

        // At match end the moving, weapon, attacking and spawn behaviours are switched off, and
        // evaluation still continues with the checks below.
        if (Level.Instance != null && Level.Instance.CurrentGameState == MatchState.Over)
        {
            //Deactivate all behaviours
            if (Entity.View.HasBehaviour("Moving"))
                Entity.View.SetBehaviourActivation("Moving", false);
            if (Entity.View.HasBehaviour("WeaponView"))
                Entity.View.SetBehaviourActivation("WeaponView", false);

            if (Entity.Controller.HasBehaviour("Attacking"))
                Entity.Controller.SetBehaviourActivation("Attacking", false);
            if (Entity.Controller.HasBehaviour("SpawnUnits"))
                Entity.Controller.SetBehaviourActivation("SpawnUnits", false);
        }

        // Attack sequence: a unit not yet attacking is first set to StopMoving; on a later tick,
        // once the animator is Idle and the primary weapon's handler reports AlignedToEnemy, it
        // switches to Attacking. An entity already attacking is left alone.
        if (Entity.Model.EnemyIsInRange())
        {
            if (!EntityModelHasState(EntityActionState.Attacking))
            {
                if (!EntityModelHasState(EntityActionState.StopMoving))
                    SetEntityModelState(EntityActionState.StopMoving);
                else if (EntityModelHasState(EntityActionState.StopMoving) && AnimatorHasState(AnimatorState.Idle) && this.Entity.Model.PrimaryWeaponAttackHandler.AlignedToEnemy)
                    SetEntityModelState(EntityActionState.Attacking);
            }
        }
        else if (Entity.Model.CurrentAggroTarget != null)
        {
            // Chasing an aggro target enables Aggroable and turns off path and waypoint following,
            // which the move-target branch turns back on.
            if (Entity.Controller.HasBehaviour("Aggroable"))
                Entity.Controller.SetBehaviourActivation("Aggroable", true);

            if (Entity.Controller.HasBehaviour("FollowPath"))
                Entity.Controller.SetBehaviourActivation("FollowPath", false);
            if (Entity.Controller.HasBehaviour("GoToWaypoint"))
                Entity.Controller.SetBehaviourActivation("GoToWaypoint", false);

            if (Entity.Model.IsAnimated)
            {
                // Animated units go through StartMoving and switch to Moving only once the
                // animator has reached its Moving state; here StartMoving is set whatever state
                // the animator is in.
                if (Entity.Model.CurrentActionState != EntityActionState.StartMoving && Entity.Model.CurrentActionState != EntityActionState.Moving)
                    Entity.Model.CurrentActionState = EntityActionState.StartMoving;

                if ((Entity.Model.CurrentActionState == EntityActionState.StartMoving) && (Entity.Model.AnimatorState == AnimatorState.Moving))
                    Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
            else
            {
                // Units without animation go straight to Moving.
                if (Entity.Model.CurrentActionState != EntityActionState.Moving)
                    Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
        }
        else if (Entity.Model.EntityToConquer != null && Entity.Model.EntityToConquer.Model.PlayerSlotBelongingTo != Entity.Model.PlayerSlotBelongingTo)
        {
            // When EntityToConquer belongs to another player slot the unit stops, and turns Idle
            // once the animator is Idle.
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
                // Unlike the aggro branch, StartMoving is entered only from an Idle animator, so a
                // unit still finishing another animation waits.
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
            // No goal at all: the unit idles.
            if (Entity.Model.CurrentActionState != EntityActionState.Idle)
                Entity.Model.CurrentActionState = EntityActionState.Idle;
        }
    }

    private bool AnimatorHasState(AnimatorState state)
    {
        return Entity.Model.AnimatorState == state;
    }

    private void SetEntityModelState(EntityActionState newState)
    {
        Entity.Model.CurrentActionState = newState;
    }

    private bool EntityModelHasState(EntityActionState state)
    {
        return Entity.Model.CurrentActionState == state;
    }
}
