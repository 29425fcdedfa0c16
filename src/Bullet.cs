/*
 * Moves a projectile in a straight line from its start toward the target location at constant
 * speed. Once its normalized travel time reaches 1, it deals damage; the start, direction, speed
 * and timing come from ProjectileBase.
 */
using UnityEngine;

public class Bullet : ProjectileBase
{
    public override void Initialize(Entity shootingEntity, Entity targetEntity, PlayerSlot playerDealingDmg, WeaponEffectDefinition dmgDef, AttackHandler originAttackHandler = null)
    {
        base.Initialize(shootingEntity, targetEntity, playerDealingDmg, dmgDef, originAttackHandler);

        if (ProjectileBody != null)
        {
            // The body is pointed at the target once at launch; the path is straight, so it is
            // never re-aimed.
            ProjectileBody.transform.LookAt(TargetLocation);
        }
        else
        {
            Debug.Log(transform.name + " has no Projectile Body");
        }
    }

    protected override void UpdateProjectile()
    {
        base.UpdateProjectile();
        if (TravelTimeNormalized < 1.0f)
        {
            // The position is start plus unit direction times elapsed time times speed, e.g. speed
            // 5 after 0.4 s puts it 2 units along the line.
            Vector3 newPos = StartPos + TravelVectorToLocationNormalized * LifetimeWatch.TimePassedSinceStart * Speed;
            transform.position = newPos;
        }
        else
        {
            DealDamage();
        }
    }
}
