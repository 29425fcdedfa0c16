/*
 * Strikes its target once after a fixed delay instead of travelling. Initialize starts the
 * lifetime stopwatch with a single interval of Delay, and the interval callback deals the damage.
 * UpdateProjectile is empty, so the projectile never moves.
 */
using UnityEngine;

public class DelayedDirektStrike : ProjectileBase
{
    public int Delay;

    public override void Initialize(Entity shootingEntity, Entity targetEntity, PlayerSlot playerDealingDamage, WeaponEffectDefinition dmgDef, AttackHandler originAttackHandler = null)
    {
        base.Initialize(shootingEntity, targetEntity, playerDealingDamage, dmgDef, originAttackHandler);

        // Will be destroyed later on, but is still valid until then to aim at.
        targetEntity.Model.OnDestroyed -= FireOnDestroy;

        LifetimeWatch.StartWithSingleInerval(Lifetime, Delay);
        LifetimeWatch.OnIntervalReached += HandleDelayUp;
    }

    private void HandleDelayUp()
    {
        // Damage is dealt only from this interval callback, never from the per-frame update.
        DealDamage();
    }

    protected override void UpdateProjectile()
    {
    }
}
