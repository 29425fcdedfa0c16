/*
 * Runs a hide-and-unhide cycle for a laser tower on each TickBehaviour call, using the entity
 * stored by Setup: an enemy in range unhides it and then attacks, and with no enemy it hides and
 * returns to Idle. There is no held-by-player check, and the match-over shutdown does not stop the
 * evaluation.
 */
using UnityEngine;

public class ConquestLaserTowerBehaviourTree : IBehaviourTree
{
    #region Fields
    // SYSTEM
    private Entity Entity;
    #endregion

    #region Constructors
    public ConquestLaserTowerBehaviourTree()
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
        if (Level.Instance != null)
        {
            if (Level.Instance.CurrentGameState == MatchState.Over)
            {
                if (this.Entity.Controller.HasBehaviour("Attacking"))
                    this.Entity.Controller.SetBehaviourActivation("Attacking", false);
                if (this.Entity.Controller.HasBehaviour("SpawnUnits"))
                    this.Entity.Controller.SetBehaviourActivation("SpawnUnits", false);
            }
        }

        if (this.Entity.Model.EnemyIsInRange())
        {
            if (this.Entity.Model.CurrentActionState != EntityActionState.Attacking)
            {
                // Only an Idle tower starts unhiding; Unhide becomes Attacking once the animator
                // is Idle, and other states such as Hide or Deploying stay unchanged while an
                // enemy stays in range.
                if (this.Entity.Model.CurrentActionState == EntityActionState.Idle)
                {
                    this.Entity.Model.CurrentActionState = EntityActionState.Unhide;
                }
                else
                {
                    if (this.Entity.Model.CurrentActionState == EntityActionState.Unhide && this.Entity.Model.AnimatorState == AnimatorState.Idle)
                    {
                        this.Entity.Model.CurrentActionState = EntityActionState.Attacking;
                    }
                }
            }
            return;
        }

        if (this.Entity.Model.CurrentActionState != EntityActionState.Idle)
        {
            if (this.Entity.Model.CurrentActionState == EntityActionState.Deploying)
            {
                this.Entity.Model.CurrentActionState = EntityActionState.Idle;
            }
            else if (this.Entity.Model.CurrentActionState == EntityActionState.Unhide)
            {
                this.Entity.Model.CurrentActionState = EntityActionState.Hide;
            }
            else if (this.Entity.Model.CurrentActionState != EntityActionState.Hide)
            {
                // Reads the first attack handler, so at least one must exist; an attacking tower
                // hides only once that handler is idle, and the Hide set here becomes Idle on the
                // next tick.
                if (this.Entity.Model.AttackHandlers[0].IsIdle)
                    this.Entity.Model.CurrentActionState = EntityActionState.Hide;
            }
            else
            {
                this.Entity.Model.CurrentActionState = EntityActionState.Idle;
            }
        }
    }
    #endregion
}
