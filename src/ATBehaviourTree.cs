/*
 * Sets a unit's action state on each evaluation: Attacking while an enemy is in range, otherwise
 * Idle.
 */
using UnityEngine;

public class ATBehaviourTree :  UnitBehaviourBase
{
    public ATBehaviourTree()
    {

    }

    protected override void EvaluateDummyBehaviourTree()
    {
        if (this.Entity.Model.EnemyIsInRange())
        {
            // Attack starts only from an idle animator, so a unit still in another animation keeps
            // its state until a later evaluation; the weapon view is looked up and flagged only on
            // that switch.
            if (this.Entity.Model.CurrentActionState != EntityActionState.Attacking && AnimatorHasState(AnimatorState.Idle))
            {
                this.Entity.Model.CurrentActionState = EntityActionState.Attacking;

                EntityViewBehaviour_WeaponView weaponView = this.Entity.View.GetSingleBehaviourById("WeaponView") as EntityViewBehaviour_WeaponView;

                if (weaponView != null)
                    weaponView.RotateTurretWhileNotAttacking = true;
            }
        }
        else
        {
            if (this.Entity.Model.CurrentActionState != EntityActionState.Idle)
                this.Entity.Model.CurrentActionState = EntityActionState.Idle;
        }
    }
}
