/*
 * Base for unit behaviour trees: Setup stores the entity, TickBehaviour applies rules shared by
 * every subclass and then hands over to EvaluateDummyBehaviourTree, and the protected helpers
 * compare or set the model's action and animator states.
 */
using UnityEngine;

public abstract class UnitBehaviourBase : IBehaviourTree
{
    protected Entity Entity;

    public virtual void Setup(Entity entity)
    {
        Entity = entity;
    }

    public void TickBehaviour()
    {
        if(Entity.Model.CurrentActionState == EntityActionState.HeldByPlayer)
            return;

        // At match end the moving, weapon, attacking and spawn behaviours are switched off, and
        // the unit is put into StopMoving if animated or Idle otherwise; this repeats on every
        // tick while the match stays over.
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

            //Stop if it is animated, stop moving as well, otherwise idle
            if (Entity.Model.IsAnimated)
                Entity.Model.CurrentActionState = EntityActionState.StopMoving;
            else
                Entity.Model.CurrentActionState = EntityActionState.Idle;

            // Returning here keeps the subclass tree from running after the match ends.
            return;
        }

        EvaluateDummyBehaviourTree();
    }

    protected abstract void EvaluateDummyBehaviourTree();

    protected bool AnimatorHasState(AnimatorState state)
    {
        return Entity.Model.AnimatorState == state;
    }

    protected void SetEntityModelState(EntityActionState newState)
    {
        Entity.Model.CurrentActionState = newState;
    }

    protected bool EntityModelHasState(EntityActionState state)
    {
        return Entity.Model.CurrentActionState == state;
    }
}
