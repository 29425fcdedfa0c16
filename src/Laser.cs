/*
 * Continuous beam drawn with a LineRenderer from the firing point to the target, applying damage
 * on each tick. It listens for shields being played and retargets the beam when a shield of the
 * target's owner blocks it. For Increasing attacks, each tick adds the starting damage again up to
 * a global cap and widens the beam. DestroyProjectile removes the shield subscription, and Reset
 * restarts the counters.
 */
using UnityEngine;

public class Laser : ContinuousProjectile
{
    [SerializeField]
    private LineRenderer lineRenderer;

    [SerializeField] private float beamStartPower = 0.2f;
    [SerializeField] private float beamIncrease = 0.1f;
    [SerializeField] private bool IncreaseOverTime = true;
    
    /// <summary>
    /// The damage value taken at Initialize, used both as the per-tick step and as the base of the
    /// cap.
    /// </summary>
    private int startDamageAmount;
    private AttackType AttackType;

    /// <summary>
    /// Counts increasing ticks; the beam width is derived from it.
    /// </summary>
    private int hitCount = 0;
    
    [SerializeField] private GameObject onHitEffect;

    public override void Initialize(Entity shootingEntity, Entity targetEntity, PlayerSlot playerDealingDmg, WeaponEffectDefinition dmgDef, AttackHandler originAttackHandler = null)
    {
        base.Initialize(shootingEntity, targetEntity, playerDealingDmg, dmgDef, originAttackHandler);

        startDamageAmount = DamageDefinition.EffectValue;
    }

    public override void AdditionalSetupForContinuous(GameObject originObject, GameObject turretRoot, AttackType attackType)
    {
        base.AdditionalSetupForContinuous(originObject, turretRoot, attackType);

        // This subscription is removed in DestroyProjectile.
        Level.Instance.OnShieldPlayed += HandleShieldPlayed;

        UpdateVizToTargetPos(TargetLocation);

        AttackType = attackType;
    }
    
    private void HandleShieldPlayed()
    {
        // Unity's overloaded null check is true once this component is destroyed, so the handler
        // returns without touching the target.
        if (this == null)
        {
            Debug.Log("Uh oh.");
            return;
        }
        Debug.Log("Thats better");
        var result = TestForShieldInWay(transform.position,  TargetEntity.Model.Body.transform.position);
        // Only a shield belonging to the target's own player diverts the beam.
        if (result.ShieldIsInTheWay && result.ShieldEntity.Model.PlayerSlotBelongingTo == TargetEntity.Model.PlayerSlotBelongingTo)
        {
            if (TargetEntity != null)
            {
                TargetEntity.Model.OnDestroyed -= HandleEntityDestroyed;
                TargetEntity = result.ShieldEntity;
                TargetEntity.Model.OnDestroyed += HandleEntityDestroyed;
                // ShootingAtShield stops UpdateProjectile from moving the beam end back onto the
                // original target's body.
                ShootingAtShield = true;
                TargetLocation = result.HitPos;
                UpdateVizToTargetPos(TargetLocation);
            }
        }
    }

    private void UpdateVizToTargetPos(Vector3 pos)
    {
        // The start point is re-read from the origin object on each call, so the beam stays
        // attached to the firing point.
        lineRenderer.SetPosition(0, ProjectileOriginObj.transform.position);
        lineRenderer.SetPosition(1, pos);
        if (onHitEffect != null)
        {
            onHitEffect.transform.position = pos;
        }
    }

    protected override void UpdateProjectile()
    {
        if (!ShootingAtShield)
        {
            UpdateVizToTargetPos(TargetEntity.Model.Body.transform.position);
        }
    }

    public override void ApplyContinuousDamage()
    {
        DealDamage();
    }
    
    protected override void HandleEntityDestroyed(Entity destroyedEntity)
    {
        base.HandleEntityDestroyed(destroyedEntity);
        FireOnDestroy();
    }

    protected override void DealDamage()
    {
        DamageHandler.DealDamage(DealDamageConfig.GetSimpleConfig(TargetEntity, TargetLocation));
        
        // Bit test on a flags value; attacks without Increasing deal the same damage every tick
        // and keep their width.
        if ((AttackType & AttackType.Increasing) != 0)
        {
            if (IncreaseOverTime)
            {
                // Example: with start 10 and a cap factor of 3, ticks deal 10, 20, 30, 30. At 30
                // this check returns early, which also skips widening the beam. The increase
                // writes into DamageDefinition itself and hands it back to the handler.
                if (DamageDefinition.EffectValue >= startDamageAmount * GlobalAppData.instance.globalVariableDictionary.getMaxLaserDamageFaktor())
                    return;
                DamageDefinition.EffectValue += startDamageAmount;
                DamageHandler.SetWeaponEffect(DamageDefinition);
            }
            
            // Width grows linearly; with the defaults 0.2 and 0.1, successive ticks give widths
            // 0.2, 0.3 and 0.4.
            var beamPower = beamStartPower + beamIncrease * hitCount;
            lineRenderer.SetWidth(beamPower, beamPower);
            hitCount++;
        }
    }

    public override void DestroyProjectile(ProjectileBase ignoredProjectile, GameObject ignoredGO, EntityTypes ignoredEntityType)
    {
        Level.Instance.OnShieldPlayed -= HandleShieldPlayed;
        base.DestroyProjectile(ignoredProjectile, ignoredGO, ignoredEntityType);
    }

    public override void Reset()
    {
        base.Reset();
        startDamageAmount = DamageDefinition.EffectValue;
        // Restarting the count makes the beam width start again from beamStartPower.
        hitCount = 0;
    }
}
