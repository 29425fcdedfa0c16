/*
 * Sets a building's action state on each TickBehaviour call after Setup has stored its entity:
 * Attacking while an enemy is in range, otherwise Idle, with attack and spawn behaviours switched
 * off once the match is over.
 */
using UnityEngine;

public class DummyBuildingBehaviourTree : IBehaviourTree
{
    #region Fields
    // SYSTEM
    private Entity Entity;
    #endregion

    #region Constructors
	public DummyBuildingBehaviourTree()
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
            // The shutdown does not return, so the attack state below can still be set after the
            // match ends.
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
            // The state is written only when it differs, so an entity already attacking or idle
            // gets no assignment.
            if (this.Entity.Model.CurrentActionState != EntityActionState.Attacking)
            {
                this.Entity.Model.CurrentActionState = EntityActionState.Attacking;
            }
            return;
        }

        if (this.Entity.Model.CurrentActionState != EntityActionState.Idle)
        {
            this.Entity.Model.CurrentActionState = EntityActionState.Idle;
        }
    }
    #endregion
}
