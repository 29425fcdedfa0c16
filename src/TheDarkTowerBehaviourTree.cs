/*
 * Tower tree run through UnitBehaviourBase.TickBehaviour, driving hide and unhide animations
 * around its conquerable state. With the InactiveAfterGettingKilled flag set it hides and, once
 * hidden, becomes conquerable; when destroyed it stops being conquerable and hides. Otherwise a
 * hidden tower unhides, returns to Idle and attacks enemies in range.
 */
using UnityEngine;

public class TheDarkTowerBehaviourTree : UnitBehaviourBase
{
    protected override void EvaluateDummyBehaviourTree()
    {
        if (Entity.Model.GenericData.GetBool("InactiveAfterGettingKilled"))
        {
            // Hiding takes two steps: Hide is set first, and only when the animator reports Hidden
            // does the state become Hidden, switching on Conquerable and its ConquerBarView.
            if (!EntityModelHasState(EntityActionState.Hidden) && EntityModelHasState(EntityActionState.Hide))
            {
                if (AnimatorHasState(AnimatorState.Hidden))
                {
                    Entity.Model.CurrentActionState = EntityActionState.Hidden;
                    Entity.Controller.SetBehaviourActivation("Conquerable", true);
                    Entity.View.SetBehaviourActivation("ConquerBarView", true);
                }
            }
            else if (!EntityModelHasState(EntityActionState.Hide) && !EntityModelHasState(EntityActionState.Hidden))
                Entity.Model.CurrentActionState = EntityActionState.Hide;
        }
        else if (Entity.Model.IsDestroyed)
        {
            // Conquerable and ConquerBarView are switched off together, and only while Conquerable
            // is still enabled.
            if (Entity.Controller.GetSingleBehaviourById("Conquerable").IsEnabled)
            {
                Entity.Controller.SetBehaviourActivation("Conquerable", false);
                Entity.View.SetBehaviourActivation("ConquerBarView", false);
            }

            if (!EntityModelHasState(EntityActionState.Hidden) && EntityModelHasState(EntityActionState.Hide))
            {
                if (AnimatorHasState(AnimatorState.Hidden))
                    Entity.Model.CurrentActionState = EntityActionState.Hidden;
            }
            else if (!EntityModelHasState(EntityActionState.Hide) && !EntityModelHasState(EntityActionState.Hidden))
                Entity.Model.CurrentActionState = EntityActionState.Hide;
        }
        else if (EntityModelHasState(EntityActionState.Hidden))
        {
            // Neither the flag nor destruction applies, so a Hidden tower starts unhiding; the
            // Unhide branch below holds it there until the animator is Idle.
            Entity.Model.CurrentActionState = EntityActionState.Unhide;
        }
        else if (EntityModelHasState(EntityActionState.Unhide))
        {
            if (AnimatorHasState(AnimatorState.Idle))
                Entity.Model.CurrentActionState = EntityActionState.Idle;
        }
        else if (Entity.Model.EnemyIsInRange())
        {
            // Animated or not, an enemy in range sets Attacking.
            if (Entity.Model.IsAnimated)
            {
                if (Entity.Model.CurrentActionState != EntityActionState.Attacking)
                    Entity.Model.CurrentActionState = EntityActionState.Attacking;
            }
            else
            {
                if (Entity.Model.CurrentActionState != EntityActionState.Attacking)
                    Entity.Model.CurrentActionState = EntityActionState.Attacking;
            }
        }
        else
        {
            if (Entity.Model.CurrentActionState != EntityActionState.Idle)
                Entity.Model.CurrentActionState = EntityActionState.Idle;
        }
    }
}
