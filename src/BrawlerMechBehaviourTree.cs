/*
 * Moves a brawler mech's action state one step per TickBehaviour call on the entity stored by
 * Setup. Priority runs: held by player, enemy in range, a foreign entity to conquer, aggro target,
 * move target, else Idle; unlike the artillery tree, conquering here outranks the aggro target.
 * Stopping goes through StopMoving and starting through StartMoving, and the helpers at the end
 * read or write the model and animator states these branches test.
 */
using UnityEngine;

public class BrawlerMechBehaviourTree : IBehaviourTree
{
    #region Fields
    // SYSTEM
    private Entity Entity;
    #endregion

    #region Constructors
	public BrawlerMechBehaviourTree()
    {

    }
    #endregion

    #region Methods
    public void Setup(Entity entity)
    {
        this.Entity = entity;
    }

    public void TickBehaviour()
    {
        EvaluateDummyBehaviourTree();
    }

    private void EvaluateDummyBehaviourTree()
    {
        // A held entity is left untouched, including by the match-over shutdown below.
        if (this.Entity.Model.CurrentActionState == EntityActionState.HeldByPlayer)
            return;

        if (Level.Instance != null)
        {
            // View behaviours (Moving, WeaponView) and controller behaviours are switched off, but
            // the evaluation goes on afterwards.
            if (Level.Instance.CurrentGameState == MatchState.Over)
            {
                if (this.Entity.View.HasBehaviour("Moving"))
                    this.Entity.View.SetBehaviourActivation("Moving", false);
				if (this.Entity.View.HasBehaviour("WeaponView"))
                    this.Entity.View.SetBehaviourActivation("WeaponView", false);

				if (this.Entity.Controller.HasBehaviour("Attacking"))
                    this.Entity.Controller.SetBehaviourActivation("Attacking", false);
				if (this.Entity.Controller.HasBehaviour("SpawnUnits"))
                    this.Entity.Controller.SetBehaviourActivation("SpawnUnits", false);
            }
        }

        if (this.Entity.Model.EnemyIsInRange())
        {
            // Attacking takes at least two ticks: a Moving mech with an idle animator is
            // StopMoving after the first tick and Attacking after the next, since the second step
            // lies in the else branch.
            if (!EntityModelHasState(EntityActionState.Attacking))
            {
                if (!EntityModelHasState(EntityActionState.StopMoving))
                {
                    SetEntityModelState(EntityActionState.StopMoving);
                }
                else
                {
					if (AnimatorHasState(AnimatorState.Idle))
                    {
                        SetEntityModelState(EntityActionState.Attacking);
                    }
                }
            }
        }
        else if (this.Entity.Model.EntityToConquer != null && this.Entity.Model.EntityToConquer.Model.PlayerSlotBelongingTo != this.Entity.Model.PlayerSlotBelongingTo)
        {
			// The same two-step stop as the attack branch, ending in Idle; the !Idle guard keeps
			// an idle entity from being sent back to StopMoving while the conquest lasts.
			if (!EntityModelHasState(EntityActionState.Idle))
            {
                if (!EntityModelHasState(EntityActionState.StopMoving))
                {
                    SetEntityModelState(EntityActionState.StopMoving);
                }
                else
                {
                    if (AnimatorHasState (AnimatorState.Idle))
                    {
                        SetEntityModelState(EntityActionState.Idle);
                    }
                }
            }
        }
        else if (this.Entity.Model.CurrentAggroTarget != null)
        {
            // Path behaviours are turned off while Aggroable is on; in this class only the
            // move-target branch turns them back on.
            if (this.Entity.Controller.HasBehaviour("Aggroable"))
                this.Entity.Controller.SetBehaviourActivation("Aggroable", true);

			if (this.Entity.Controller.HasBehaviour("FollowPath"))
                this.Entity.Controller.SetBehaviourActivation("FollowPath", false);
			if (this.Entity.Controller.HasBehaviour("GoToWaypoint"))
                this.Entity.Controller.SetBehaviourActivation("GoToWaypoint", false);
            
            // Both checks run in one call, so an entity whose animator already reports Moving goes
            // through StartMoving to Moving in the same tick; any other state, Attacking included,
            // is first reset to StartMoving.
            if (this.Entity.Model.IsAnimated)
            {
                if (this.Entity.Model.CurrentActionState != EntityActionState.StartMoving 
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
        // Handle Moving after CurrentAggroTarget
        else if (this.Entity.Model.MoveTarget != null)
        {
			if (this.Entity.Controller.HasBehaviour("FollowPath"))
                this.Entity.Controller.SetBehaviourActivation("FollowPath", true);
			if (this.Entity.Controller.HasBehaviour("GoToWaypoint"))
                this.Entity.Controller.SetBehaviourActivation("GoToWaypoint", true);

            // Movement is handled as in the aggro branch, reached only when no aggro target or
            // conquest applies.
            if (this.Entity.Model.IsAnimated)
            {
                if (this.Entity.Model.CurrentActionState != EntityActionState.StartMoving 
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
            // Reached with no enemy in range, no foreign entity to conquer and no aggro or move
            // target.
            if (this.Entity.Model.CurrentActionState != EntityActionState.Idle)
                this.Entity.Model.CurrentActionState = EntityActionState.Idle;
        }
    }

    private bool AnimatorHasState(AnimatorState state)
    {
        return this.Entity.Model.AnimatorState == state;
    }

    private void SetEntityModelState(EntityActionState newState)
    {
        this.Entity.Model.CurrentActionState = newState;
    }

    private bool EntityModelHasState(EntityActionState state)
    {
        return this.Entity.Model.CurrentActionState == state;
    }
    #endregion
}
