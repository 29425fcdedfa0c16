/*
 * Per-tick state machine for a tower that unhides to attack enemies in range and hides again once
 * none are left. Match end switches off its attacking and spawn behaviours, after which the range
 * check below still runs.
 */
using UnityEngine;

public class RocketTowerBehaviourTree : IBehaviourTree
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
        if (Level.Instance != null && Level.Instance.CurrentGameState == MatchState.Over)
        {
            //Deactivate all behaviours
            if (Entity.Controller.HasBehaviour("Attacking"))
                Entity.Controller.SetBehaviourActivation("Attacking", false);
            if (Entity.Controller.HasBehaviour("SpawnUnits"))
                Entity.Controller.SetBehaviourActivation("SpawnUnits", false);
        }

        if (Entity.Model.EnemyIsInRange())
        {
            if (Entity.Model.CurrentActionState != EntityActionState.Attacking)
            {
                // First tick sets Unhide; once the animator is back to Idle, a later tick switches
                // to Attacking.
                if (Entity.Model.CurrentActionState != EntityActionState.Unhide)
                    Entity.Model.CurrentActionState = EntityActionState.Unhide;
                else if (Entity.Model.AnimatorState == AnimatorState.Idle)
                    Entity.Model.CurrentActionState = EntityActionState.Attacking;
            }
        }
        else
        {
            if (Entity.Model.CurrentActionState != EntityActionState.Idle)
            {
                // A tower not yet hiding sets Hide, and on the next tick goes straight to Idle
                // without waiting on the animator.
                if (Entity.Model.CurrentActionState != EntityActionState.Hide)
                {
                    if (Entity.Model.AttackHandlers[0].IsIdle) //We need this, otherwise the Hide state would interrupt the attacking and the unit would never attack once
                        Entity.Model.CurrentActionState = EntityActionState.Hide;
                }
                else
                    Entity.Model.CurrentActionState = EntityActionState.Idle;
            }
        }
    }
}
