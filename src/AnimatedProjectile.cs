/*
 * Runs a projectile whose damage is driven by an Animator. Setup rotates it by the primary attack
 * handler's z angle, subscribes to the animator's AnimatorFinished behaviour, fires the start
 * trigger and installs a penetrating-line damage dealer. Damage is applied only when an animation
 * event calls HandleAniDealDamageEvent. FireOnDestroy runs when the behaviour reports a state
 * entry. DealDamage relies on the DamageHandler created in Setup, so Setup must run before the
 * event arrives.
 */
using Deltation;
using UnityEngine;

public class AnimatedProjectile : ProjectileBase
{
    public Animator ProjectileAnimator;

    private readonly string START_ANIM_TAG = "fire";
    private readonly int LASER_LENGTH = 50;

    protected override void Setup(Vector3 targetPos, PlayerSlot ownSlot, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef)
    {
        base.Setup(targetPos, ownSlot, enemySlot, dmgDef);

        // Rotate adds to the current rotation, so the handler's z angle is applied on top of
        // whatever rotation the prefab already has.
        transform.Rotate(new Vector3(0, 0, PrimaryAttackHandler.transform.rotation.eulerAngles.z));

        SetupForAnimator();

        StartAnimation();

        DamageHandler = new PenetratingLineDamageDealer();
        DamageHandler.Setup(ShootingEntity, ownSlot, EnemyPlayerSlot, DamageDefinition, HitEffect, AreaDamageRadiusIndicator);
    }



    private void SetupForAnimator()
    {
        // GetBehaviour returns the first AnimatorFinished state behaviour on this animator's
        // controller, and its state-entered event ends the projectile.
        AnimatorFinished animEvents = ProjectileAnimator.GetBehaviour<AnimatorFinished>();
        animEvents.OnStateEntered += HandleAnimationFinished;
    }

    protected virtual void StartAnimation()
    {
        ProjectileAnimator.SetTrigger(START_ANIM_TAG);
    }

    #region external triggers

    /// <summary>
    /// Called from an animation event, and skipped when no primary attack handler is found, because
    /// DealDamage reads that handler's root rotation.
    /// </summary>
    public void HandleAniDealDamageEvent()
    {
        if (PrimaryAttackHandler != null)
        {
            DealDamage();
        }
    }

    protected override void DealDamage()
    {

        // The line starts at the projectile's current position and runs along its up axis. It also
        // carries the shooter root's z angle, a fixed 3 and LASER_LENGTH of 50.
        DamageHandler.DealDamage(DealDamageConfig.GetConfigForPenetratingLine(
            transform.position,
            transform.up,
            PrimaryAttackHandler.transform.root.eulerAngles.z,
            3f,
            LASER_LENGTH
            ));
    }

    protected virtual void HandleAnimationFinished()
    {
        FireOnDestroy();
    }

    private UnitType AttackTargetTypes
    {
        get
        {
            return ShootingEntity.Model.EntityConfig.WeaponConfigs[WeaponType.Primary].AttackTargetTypes;
        }
    }

    private AttackHandler PrimaryAttackHandler
    {
        get
        {
            // Looked up on every access with List.Find, which yields null when no handler has
            // WeaponType.Primary.
            return ShootingEntity.Model.AttackHandlers.Find((x) => x.WeaponType == WeaponType.Primary);
        }
    }


    #endregion
}
