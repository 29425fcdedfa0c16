/*
 * Moves an artillery entity's action state one step per TickBehaviour call, after Setup has stored
 * the entity and created the move-delay stopwatch. Checks run in priority order: held by player,
 * enemy in range, aggro target, a foreign entity to conquer, move target, then Idle. The aggro and
 * move-target branches share CheckMovingCondition, whose stopwatch keeps running between ticks so
 * an animated entity waits before it starts moving.
 */
using UnityEngine;
using Warzone.Systems;

public class ArtilleryBehaviourTree : IBehaviourTree
{
    #region Fields
    // SYSTEM
    private Entity Entity;

    /// <summary>
    /// Kept across ticks; CheckMovingCondition starts it on the first call of a wait and stops it
    /// once StartMoving is set, so the next wait starts over.
    /// </summary>
    private Warzone.Systems.Stopwatch WaitBeforeMoveWatch;
    // PARAMETERS
    float TimeWaited = 0f;
    /// <summary>
    /// Duration passed to the stopwatch's Start before an animated entity may switch to
    /// StartMoving.
    /// </summary>
    float TimeWaitBeforeMove = 1f;
    #endregion

    #region Constructors
    public ArtilleryBehaviourTree()
    {

    }
    #endregion

    #region Methods
    /// <summary>
    /// Must run before TickBehaviour, which dereferences both the entity and the stopwatch.
    /// </summary>
    public void Setup(Entity entity)
    {
        this.Entity = entity;

        WaitBeforeMoveWatch = new Warzone.Systems.Stopwatch();
    }

    public void TickBehaviour()
    {
        EvaluateDummyBehaviourTree();
    }

    private void EvaluateDummyBehaviourTree()
    {
        // A held entity keeps its state; nothing below, not even the match-over shutdown, runs for
        // it.
        if (this.Entity.Model.CurrentActionState == EntityActionState.HeldByPlayer)
            return;

        if (Level.Instance != null)
        {
            // Switching behaviours off does not end the evaluation, so the state rules below still
            // run on every tick after the match is over.
            if (Level.Instance.CurrentGameState == MatchState.Over)
            {
                if (this.Entity.View.HasBehaviour("Moving"))
                    this.Entity.View.SetBehaviourActivation("Moving", false);
				if (this.Entity.Controller.HasBehaviour("Attacking"))
                    this.Entity.Controller.SetBehaviourActivation("Attacking", false);
				if (this.Entity.Controller.HasBehaviour("SpawnUnits"))
                    this.Entity.Controller.SetBehaviourActivation("SpawnUnits", false);
            }
        }

        if (this.Entity.Model.EnemyIsInRange())
        {
            if (this.Entity.Model.IsAnimated)
            {
                if (this.Entity.Model.CurrentActionState != EntityActionState.Attacking && this.Entity.Model.CurrentActionState != EntityActionState.StopMoving)
                    this.Entity.Model.CurrentActionState = EntityActionState.StopMoving;

                // Runs in the same call as the step above, so an entity whose animator is already
                // Idle goes from Moving to StopMoving to Attacking in one tick.
                if (this.Entity.Model.CurrentActionState == EntityActionState.StopMoving && this.Entity.Model.AnimatorState == AnimatorState.Idle)
                    this.Entity.Model.CurrentActionState = EntityActionState.Attacking;

            }
            else
            {
                if (this.Entity.Model.CurrentActionState != EntityActionState.Attacking)
                    this.Entity.Model.CurrentActionState = EntityActionState.Attacking;
            }
            return;
        }


        // An aggro target outranks conquering and the move target; of these three behaviours only
        // Aggroable is left on.
        if (this.Entity.Model.CurrentAggroTarget != null)
        {
			if (this.Entity.Controller.HasBehaviour("Aggroable"))
                this.Entity.Controller.SetBehaviourActivation("Aggroable", true);
			if (this.Entity.Controller.HasBehaviour("FollowPath"))
                this.Entity.Controller.SetBehaviourActivation("FollowPath", false);
			if (this.Entity.Controller.HasBehaviour("GoToWaypoint"))
                this.Entity.Controller.SetBehaviourActivation("GoToWaypoint", false);
            CheckMovingCondition();
            return;
        }

        // Conquering counts only when the target belongs to another player slot; the entity goes
        // straight to Idle here, with no StopMoving step.
        if (this.Entity.Model.EntityToConquer != null && this.Entity.Model.EntityToConquer.Model.PlayerSlotBelongingTo != this.Entity.Model.PlayerSlotBelongingTo)
        {
            if (this.Entity.Model.CurrentActionState != EntityActionState.Idle)
                this.Entity.Model.CurrentActionState = EntityActionState.Idle;
            return;
        }

        if (this.Entity.Model.MoveTarget != null)
        {
			if (this.Entity.Controller.HasBehaviour("FollowPath"))
                this.Entity.Controller.SetBehaviourActivation("FollowPath", true);
			if (this.Entity.Controller.HasBehaviour("GoToWaypoint"))
                this.Entity.Controller.SetBehaviourActivation("GoToWaypoint", true);
            CheckMovingCondition();
        }
        else
        {
            if (this.Entity.Model.CurrentActionState != EntityActionState.Idle)
                this.Entity.Model.CurrentActionState = EntityActionState.Idle;
        }
    }

    void CheckMovingCondition()
    {
        // Non-animated entities skip the delay and the StartMoving step and are set to Moving on
        // every call.
        if (this.Entity.Model.IsAnimated)
        {
            if (this.Entity.Model.CurrentActionState == EntityActionState.Moving)
                return;

            if (this.Entity.Model.CurrentActionState == EntityActionState.StartMoving)
            {
                if (this.Entity.Model.AnimatorState == AnimatorState.Moving)
                    this.Entity.Model.CurrentActionState = EntityActionState.Moving;
            }
            else
            {
                bool timeIsUp = false;
                // The first call of a wait only starts the watch, so timeIsUp stays false and
                // StartMoving is set at the earliest on a later call, once TimeIsUp reports true.
                if (!WaitBeforeMoveWatch.IsRunning)
                {
                    WaitBeforeMoveWatch.Start(TimeWaitBeforeMove);
                }
                else
                {
                    WaitBeforeMoveWatch.UpdateTime();
                    timeIsUp = WaitBeforeMoveWatch.TimeIsUp;
                }

                if (timeIsUp && !(this.Entity.Model.CurrentActionState == EntityActionState.StartMoving))
                {
                    this.Entity.Model.CurrentActionState = EntityActionState.StartMoving;
                    WaitBeforeMoveWatch.Stop();
                }
            }
        }
        else
            this.Entity.Model.CurrentActionState = EntityActionState.Moving;
    }
    #endregion
}
