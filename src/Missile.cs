/*
 * Flies an arcing path to a target position and explodes there, or earlier when an enemy shield
 * lies across the path. Initialize tests for a shield, turns the shield distance into a fraction
 * of the full travel, runs the shared setup and configures ParabelFollowPosCalculator. Each update
 * either advances along the curve or, once travel time reaches that fraction, moves the target
 * location to the stopping point and deals damage. A plain Missile expects an area damage handler
 * and a positive area radius; derived types skip both checks.
 */
using UnityEngine;

public class Missile : ProjectileBase
{
    private const string LOG_TAG = "Missile";

    [SerializeField]
    private float HeightFactor = 1.0f;
    [SerializeField]
    private float RotationFactor = 1.0f;
    [SerializeField]
    private AnimationCurve ProjectileHeightCurve;
    [SerializeField]
    private AnimationCurve ProjectileRotationCurve;
    [SerializeField]
    private float MinDistance = 0;
    public bool UseSpeedParabel = false;
    public AnimationCurve ParabelMoveSpeed;

    private Vector3 PositionLastFrame;
    /// <summary>
    /// The fraction of the path flown before impact; 1 means the full distance.
    /// </summary>
    private float NoramlizedTravelDistanceUntilHit = 1.0f;
    private ParabelFollowPosCalculator ParabelPosCalculator;
    
    public override void Initialize(Entity shootingEntity, Vector3 targetPos, PlayerSlot playerDealingDmg, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef)
    {
        ShootingEntity = shootingEntity;

        NoramlizedTravelDistanceUntilHit = 1.0f;
        var shieldTestResult = TestForShieldInWay(transform.position, targetPos);
        // Only shields of the enemy slot cut the flight short.
        if (shieldTestResult.ShieldIsInTheWay && shieldTestResult.ShieldEntity.Model.PlayerSlotBelongingTo == enemySlot)
        {
            if (TargetEntity != null)
            {
                TargetEntity.Model.OnDestroyed -= HandleEntityDestroyed;
                TargetEntity = shieldTestResult.ShieldEntity;
                TargetEntity.Model.OnDestroyed += HandleEntityDestroyed;
            }
            var actualTravelDist = (transform.position - targetPos).magnitude;
            var shieldTravelDist = (transform.position - shieldTestResult.HitPos.ToVector3()).magnitude;
            // Example: a target 10 units away with a shield hit 4 units away gives 0.4, so the
            // missile explodes when normalized travel time reaches 0.4.
            NoramlizedTravelDistanceUntilHit = shieldTravelDist / actualTravelDist;
        }

        Setup(targetPos, playerDealingDmg, enemySlot, dmgDef);
        // The warning is given only for the exact Missile type, not for derived types.
        if (GetType() == typeof(Missile) && DamageHandler.GetType() != typeof(AreaDamageHandler))
        {
            Debug.LogWarning("Missile: Using missile without AoE Damage. This is not supported.");
        }
        // The root rotation is cleared; only the body turns toward the target.
        transform.rotation = Quaternion.Euler(0, 0, 0);

        ProjectileBody.transform.LookAt(TargetLocation);

        ParabelPosCalculator = new ParabelFollowPosCalculator();
        var config = new ParabelFollowPosCalculator.Config()
        {
            StartPos = StartPos,
            TargetPos = targetPos,
            PositionCurve = ProjectileHeightCurve,
            PosHeightFactor = HeightFactor,
            TravelMinDistance = MinDistance,
            TravelSpeed = Speed,
            HeightAxis = ParabelFollowPosCalculator.HeightAxis.z
        };
        // The calculator maps elapsed time to a point on the arc, with z as the height axis.
        ParabelPosCalculator.Setup(config);
    }

    protected override void UpdateProjectile()
    {
        // Type Missile should not explode earlier.
        // A derived class should be implemented which explodes earlier than target.
        if (TravelTimeNormalized < NoramlizedTravelDistanceUntilHit)
        {
            FollowParabel(TravelVectorToLocation);
        }
        else
        {
            Explode();
        }
    }

    protected virtual void FollowParabel(Vector3 travelVectorToTarget)
    {
        float timeToReachTargetLoc = LifetimeWatch.TimePassedSinceStart;
        if (UseSpeedParabel)
        {
            // With UseSpeedParabel, the curve remaps normalized progress to a share of the total
            // time, e.g. a curve value of 0.5 places the missile at half the total time.
            timeToReachTargetLoc = ParabelMoveSpeed.Evaluate(TravelTimeNormalized) * TotalTimeToReachTargetLocation;
        }
        var result = ParabelPosCalculator.CalculateNewPosition(timeToReachTargetLoc);
        // The root follows the ground projection while the body carries the height.
        transform.position = result.NewPosMappedToGround;
        ProjectileBody.transform.position = result.NewPos;
        var distance = ProjectileBody.transform.position - PositionLastFrame;
        // The body faces along its motion since the last frame.
        ProjectileBody.transform.LookAt(ProjectileBody.transform.position + distance);
        PositionLastFrame = ProjectileBody.transform.position;
    }

    protected virtual void Explode()
    {
        // A plain Missile without a radius returns here, without dealing damage or firing the hit
        // event.
        if (GetType() == typeof(Missile) && DamageDefinition.AreaEffectRadius <= 0.0f)
        {
            Debug.LogError("Missile: DamageDefinition does not specifiy an area damage radius which is necessary for misisles!");
            return;
        }
        // Set target loc here to make classes deriving from missile compatible with area damage
        TargetLocation = StartPos + TravelVectorToLocation * NoramlizedTravelDistanceUntilHit;
        DealDamage();
        FireOnHitTarget();
    }
}
