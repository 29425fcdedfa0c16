/*
 * Continuous flame attack that stays attached to the turret and damages an arc toward the target
 * on each tick. AdditionalSetupForContinuous records each particle system's emission rate, and
 * UpdateProjectile keeps the flame matched to the turret root. ApplyContinuousDamage sends an arc
 * config to the damage handler. On destruction, emission is zeroed and the object waits
 * WaitTimeAfterDestroy before the base teardown; Reset restores the recorded rates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlameThrower : ContinuousProjectile
{
    public List<ParticleSystem> FlameEffects;
    public float WaitTimeAfterDestroy;
    /// <summary>
    /// Indexed in parallel with FlameEffects and rebuilt on every continuous setup.
    /// </summary>
    private List<ParticleSystem.MinMaxCurve> OriginalEmissionRates;
    private bool WaitForDestroy = false;

    public override void ApplyContinuousDamage()
    {
        DealDamage();
    }

    public override void AdditionalSetupForContinuous(GameObject originObject, GameObject turretRoot, AttackType attackType)
    {
        base.AdditionalSetupForContinuous(originObject, turretRoot, attackType);

        OriginalEmissionRates = new List<ParticleSystem.MinMaxCurve>();
        // rateOverTime is a struct, so each stored curve is a copy that survives the later
        // zeroing.
        FlameEffects.For((x, i) => 
        {
            OriginalEmissionRates.Add(x.emission.rateOverTime);
        });
    }

    protected override void UpdateProjectile()
    {
        // While the flames fade out, they stop following the turret.
        if (WaitForDestroy)
        {
            return;
        }
        transform.position = TurretRoot.transform.position;
        // The body takes the turret's rotation and then a fixed -90 degree turn about its own x
        // axis.
        ProjectileBody.transform.localRotation = TurretRoot.transform.rotation * Quaternion.Euler(-90.0f, 0.0f, 0.0f);
    }

    public override void DestroyProjectile(ProjectileBase ignoredProjectile, GameObject ignoredGO, EntityTypes ignoredEntityType)
    {
        StartCoroutine(Co_SetEmissionToZeroBeforeDestroy(ignoredProjectile, ignoredGO, ignoredEntityType));
    }

    private IEnumerator Co_SetEmissionToZeroBeforeDestroy(ProjectileBase ignoredProjectile, GameObject ignoredGO, EntityTypes ignoredEntityType)
    {
        WaitForDestroy = true;
        FlameEffects.ForEach(x =>
        {
            // emission is a struct wrapper, so it is held in a local before its rate is set.
            var particleSysEmission = x.emission;
            particleSysEmission.rateOverTime = new ParticleSystem.MinMaxCurve(0.0f);
        });

        yield return new WaitForSeconds(WaitTimeAfterDestroy);
        // The base teardown runs only after the wait, so the flames can fade while the object is
        // still active.
        base.DestroyProjectile(ignoredProjectile, ignoredGO, ignoredEntityType);
    }

    protected override void DealDamage()
    {
        var origin = (Vector2)transform.position;
        // The direction is not normalized; its length is the distance to the target.
        var direction = ((Vector2)TargetEntity.transform.position - origin);
        var arcSize = DamageDefinition.ArcSize;
        var arcLength = DamageDefinition.ArcLength;
        var dealDamageConfig = DealDamageConfig.GetConfigForArc(origin, direction, arcSize, arcLength, 1.0f);
        DamageHandler.DealDamage(dealDamageConfig);
    }

    public override void Reset()
    {
        base.Reset();
        WaitForDestroy = false;
        // A null list means continuous setup never ran, so there are no rates to restore.
        if (OriginalEmissionRates != null)
        {
            FlameEffects.For((x, i) =>
            {
                var particleSysEmission = x.emission;
                particleSysEmission.rateOverTime = OriginalEmissionRates[i];
            });
        }
    }
}
