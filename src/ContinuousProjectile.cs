/*
 * Base for projectiles that stay alive and deal damage repeatedly rather than once.
 * AdditionalSetupForContinuous stores the firing point and turret root for subclasses, and each
 * subclass defines one damage tick in ApplyContinuousDamage.
 */
using UnityEngine;

public abstract class ContinuousProjectile : ProjectileBase
{
    protected GameObject ProjectileOriginObj;
    protected GameObject TurretRoot;

    protected ContinuousProjectile() : base()
    {
    }

    public virtual void AdditionalSetupForContinuous(GameObject originObject, GameObject turretRoot, AttackType attackType)
    {
        ProjectileOriginObj = originObject;
        TurretRoot = turretRoot;
    }

    public abstract void ApplyContinuousDamage();
}
