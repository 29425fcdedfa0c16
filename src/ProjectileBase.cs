/*
 * Base for pooled projectiles. Initialize fixes the shooter and target, and moves the impact point
 * to an enemy shield if one lies on the 2D line to the target. Setup then records the start and
 * target positions, builds a damage handler from the weapon definition and starts the lifetime
 * watch. Each frame, Update runs the subclass movement hook and then checks the lifetime.
 * DealDamage applies damage, spawns the hit effect and either raises the destroy event at once or
 * hides the projectile and raises it after AfterHitLifetime. Setup subscribes DestroyProjectile to
 * that event, and Reset removes the subscription and clears state before reuse.
 */
using System;
using UnityEngine;
using Warzone.Helper;
using Warzone.Systems;

public abstract class ProjectileBase : PoolableObject
{
	/// <summary>
	/// Result of TestForShieldInWay. It stays at default (false, zero position, null entity) when
	/// no qualifying shield is crossed.
	/// </summary>
	protected struct ShieldTestResult
	{
		public bool ShieldIsInTheWay;

		public Vector2 HitPos;

		public Entity ShieldEntity;
	}

	[SerializeField]
	protected float Speed;

	[SerializeField]
	protected GameObject HitEffect;

	[SerializeField]
	protected float Lifetime;

	/// <summary>
	/// Seconds the projectile lingers after DealDamage before the destroy event is raised. At zero
	/// or less, DealDamage does not hide it and, if DestroyOnDealDamage is set, raises the destroy
	/// event at once.
	/// </summary>
	public float AfterHitLifetime;

	public MeshRenderer Renderer;

	public GameObject DeactivateOnHitEffectsGrp;

	public GameObject AreaDamageRadiusIndicator;

	protected PlayerSlot EnemyPlayerSlot;

	protected Vector3 TargetLocation;

	protected WeaponEffectDefinition DamageDefinition;

	/// <summary>
	/// Setup creates it and Reset nulls it. UpdateLifetime uses it unless Lifetime is exactly -1,
	/// so Update must not run between Reset and the next Setup.
	/// </summary>
	protected Stopwatch LifetimeWatch;

	private Entity _targetEntity;

	public GameObject ProjectileBody;

	protected Vector3 StartPos;

	protected IDamageHandler DamageHandler;

	protected Entity ShootingEntity;

	/// <summary>
	/// Set when Initialize swapped the target entity for an intercepting enemy shield.
	/// </summary>
	protected bool ShootingAtShield;

	public AttackHandler AttackHandlerOrigin;

	/// <summary>
	/// When false, DealDamage never raises the destroy event itself. The projectile is only hidden
	/// and disabled if AfterHitLifetime is positive.
	/// </summary>
	public bool DestroyOnDealDamage = true;

	/// <summary>
	/// Starts with an empty delegate, so raising the event needs no null check.
	/// </summary>
	public event Action<ProjectileBase> OnHitTarget = delegate
	{
	};

	public event Action<ProjectileBase, GameObject, EntityTypes> OnDestroyProjectile = delegate
	{
	};

	/// <summary>
	/// The getter logs a warning and returns null when no target is set. HasTargetEntity tests for
	/// a target without the warning.
	/// </summary>
	protected Entity TargetEntity
	{
		get
		{
			if (_targetEntity == null)
			{
				Debug.LogWarning("Trying to access not set entity.");
				return null;
			}
			return _targetEntity;
		}
		set
		{
			_targetEntity = value;
		}
	}

	protected bool HasTargetEntity
	{
		get
		{
			return _targetEntity != null;
		}
	}

	protected Vector3 TravelVectorToLocation
	{
		get
		{
			return TargetLocation - StartPos;
		}
	}

	protected Vector3 TravelVectorToLocationNormalized
	{
		get
		{
			return TravelVectorToLocation.normalized;
		}
	}

	protected float TotalDistanceToTargetLocation
	{
		get
		{
			return (TargetLocation - StartPos).magnitude;
		}
	}

	/// <summary>
	/// Aims at the body model's position, while TotalDistanceToTargetEntity measures to the
	/// entity's root transform. Both require a target entity.
	/// </summary>
	protected Vector3 TravelVectorToEntity
	{
		get
		{
			return TargetEntity.Model.Body.transform.position - StartPos;
		}
	}

	protected Vector3 TravelVectorToEntityNormalized
	{
		get
		{
			return TravelVectorToEntity.normalized;
		}
	}

	protected float TotalDistanceToTargetEntity
	{
		get
		{
			return (TargetEntity.transform.position - StartPos).magnitude;
		}
	}

	/// <summary>
	/// Seconds needed to cover the start-to-target distance: at Speed 5 and distance 10 this is 1/5
	/// × 10 = 2.
	/// </summary>
	protected float TotalTimeToReachTargetLocation
	{
		get
		{
			return 1f / Speed * TotalDistanceToTargetLocation;
		}
	}

	/// <summary>
	/// Fraction of the flight that has elapsed: one second into the 2-second example gives 0.5. It
	/// goes above 1 once that time has passed, and is 0 before Setup or when the target equals the
	/// start.
	/// </summary>
	protected float TravelTimeNormalized
	{
		get
		{
			if (LifetimeWatch != null && TotalTimeToReachTargetLocation != 0f)
			{
				return LifetimeWatch.TimePassedSinceStart / TotalTimeToReachTargetLocation;
			}
			return 0f;
		}
	}

	public override string PoolId
	{
		get
		{
			return base.gameObject.name;
		}
	}

	public virtual void Initialize(Entity shootingEntity, Entity targetEntity, PlayerSlot playerDealingDamage, WeaponEffectDefinition dmgDef, AttackHandler originAttackHandler = null)
	{
		// The aim point is the target's body position read now; later movement of the target does
		// not change TargetLocation.
		Vector3 position = targetEntity.Model.Body.transform.position;
		AttackHandlerOrigin = originAttackHandler;
		PlayerSlot playerSlot = playerDealingDamage;
		// In this overload the enemy slot is taken from the target's owner rather than passed in.
		PlayerSlot playerSlotBelongingTo = targetEntity.Model.PlayerSlotBelongingTo;
		TargetEntity = targetEntity;
		// HandleEntityDestroyed and Reset remove this subscription.
		targetEntity.Model.OnDestroyed += HandleEntityDestroyed;
		Initialize(shootingEntity, position, playerSlot, playerSlotBelongingTo, dmgDef);
	}

	public virtual void Initialize(Entity shootingEntity, Vector3 targetPos, PlayerSlot ownSlot, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef)
	{
		ShootingEntity = shootingEntity;
		// The test runs from the projectile's current position; the Vector2 conversion drops z.
		ShieldTestResult shieldTestResult = TestForShieldInWay(base.transform.position, targetPos);
		// Only shields owned by the enemy slot intercept the shot; any other shield leaves the
		// original point in place.
		if (shieldTestResult.ShieldIsInTheWay && shieldTestResult.ShieldEntity.Model.PlayerSlotBelongingTo == enemySlot)
		{
			// Only shots aimed at an entity are retargeted to the shield; position-only shots just
			// have their impact point moved to the shield hit.
			if (TargetEntity != null)
			{
				// The handler moves from the old target to the shield, so only one OnDestroyed
				// subscription exists.
				TargetEntity.Model.OnDestroyed -= HandleEntityDestroyed;
				TargetEntity = shieldTestResult.ShieldEntity;
				TargetEntity.Model.OnDestroyed += HandleEntityDestroyed;
				ShootingAtShield = true;
			}
			Setup(shieldTestResult.HitPos, ownSlot, enemySlot, dmgDef);
		}
		else
		{
			Setup(targetPos, ownSlot, enemySlot, dmgDef);
		}
	}

	protected virtual void Setup(Vector3 targetPos, PlayerSlot ownSlot, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef)
	{
		StartPos = base.transform.position;
		TargetLocation = targetPos;
		EnemyPlayerSlot = enemySlot;
		DamageDefinition = dmgDef;
		// The area indicators are passed as null, so the damage handler gets none from this class.
		GameObject areaDamageIndicator = null;
		GameObject areaDamageIndicatorMinRange = null;
		DamageHandler = DamageHandlerBase.GetDamageHandlerForDamageDef(dmgDef);
		DamageHandler.Setup(ShootingEntity, ownSlot, EnemyPlayerSlot, DamageDefinition, areaDamageIndicator, areaDamageIndicatorMinRange);
		LifetimeWatch = new Stopwatch();
		// The watch is started only for a positive Lifetime, while UpdateLifetime skips its checks
		// only when Lifetime is exactly -1.
		if (Lifetime > 0f)
		{
			LifetimeWatch.Start(Lifetime);
		}
		if (ProjectileBody != null)
		{
			ProjectileBody.transform.LookAt(targetPos);
		}
		// The projectile listens to its own destroy event to release itself. Reset removes this,
		// so a reused instance does not subscribe twice.
		OnDestroyProjectile += DestroyProjectile;
	}

	protected virtual void HandleEntityDestroyed(Entity destroyedEntity)
	{
		// Only unsubscribes; TargetLocation stays as stored unless a subclass overrides this.
		TargetEntity.Model.OnDestroyed -= HandleEntityDestroyed;
	}

	public virtual void DestroyProjectile(ProjectileBase ignoredProjectile, GameObject ignoredGO, EntityTypes ignoredEntityType)
	{
		FireOnRelease();
	}

	public void Update()
	{
		// The movement hook runs before the lifetime check, so the projectile still moves on the
		// frame its time runs out.
		UpdateProjectile();
		UpdateLifetime();
	}

	protected virtual void UpdateProjectile()
	{
		if (!base.enabled)
		{
			return;
		}
	}

	private void UpdateLifetime()
	{
		if (!(Lifetime == -1f))
		{
			LifetimeWatch.UpdateTime();
			if (LifetimeWatch.TimeIsUp)
			{
				// Raises the destroy event, which reaches DestroyProjectile and calls
				// FireOnRelease.
				FireOnDestroy();
			}
		}
	}

	protected virtual void PlayOnHitEffect()
	{
		if (HitEffect != null)
		{
			IPoolable asset = HitEffect.GetComponentWithInterface<IPoolable>();
			if (asset == null)
			{
				Debug.LogError("ProjectileBase: There was an error when getting a poolable element: " + HitEffect.name);
			}
			// The effect instance comes from the asset provider, keyed by the prefab's poolable
			// component. It is placed at the projectile and given the prefab's rotation.
			GameObject gameObject = AssetProvider.Instance.GetAsset(asset).GetRootObject();
			gameObject.transform.position = base.transform.position;
			gameObject.transform.rotation = HitEffect.transform.rotation;
		}
	}

	protected virtual void PlayOnHitEffectAtLocation(Vector3 location)
	{
		if (HitEffect != null)
		{
			IPoolable asset = HitEffect.GetComponentWithInterface<IPoolable>();
			if (asset == null)
			{
				Debug.LogError("ProjectileBase: There was an error when getting a poolable element: " + HitEffect.name);
			}
			GameObject gameObject = AssetProvider.Instance.GetAsset(asset).GetRootObject();
			gameObject.transform.position = location;
			gameObject.transform.rotation = HitEffect.transform.rotation;
		}
	}

	protected void FireOnHitTarget()
	{
		this.OnHitTarget(this);
	}

	protected void FireOnDestroy()
	{
		// Unity's overloaded null check stops the event from being raised from a destroyed object.
		if (this != null)
		{
			this.OnDestroyProjectile(this, base.gameObject, EntityTypes.Projectiles);
		}
	}

	/// <summary>
	/// Takes an Entity parameter so it fits entity-event handler signatures; the argument is
	/// ignored.
	/// </summary>
	protected void FireOnDestroy(Entity doesntMatter)
	{
		if (this != null)
		{
			this.OnDestroyProjectile(this, base.gameObject, EntityTypes.Projectiles);
		}
	}

	protected virtual void DealDamage()
	{
		// Damage goes to the current TargetEntity, which may be a shield swapped in by Initialize,
		// at TargetLocation.
		DamageHandler.DealDamage(DealDamageConfig.GetSimpleConfig(TargetEntity, TargetLocation));
		PlayOnHitEffect();
		// With a positive AfterHitLifetime, the projectile is hidden and disabled now, and the
		// destroy event is raised later through a named Invoke. Disabling the component stops
		// Update, so the projectile no longer moves or ages.
		if (AfterHitLifetime > 0f)
		{
			if (DestroyOnDealDamage)
			{
				Invoke("FireOnDestroy", AfterHitLifetime);
			}
			if (Renderer != null)
			{
				Renderer.enabled = false;
			}
			if (DeactivateOnHitEffectsGrp != null)
			{
				DeactivateOnHitEffectsGrp.SetActive(false);
			}
			base.enabled = false;
		}
		else if (DestroyOnDealDamage)
		{
			FireOnDestroy();
		}
		// Raised last, after any immediate destroy event has already been raised.
		FireOnHitTarget();
	}

	protected ShieldTestResult TestForShieldInWay(Vector2 startPos, Vector2 targetPos)
	{
		Vector2 vector = targetPos - startPos;
		Vector2 normalized = vector.normalized;
		float distance = Vector2.Distance(startPos, targetPos);
		// Collects every collider on the segment, not just the first one hit.
		RaycastHit2D[] array = Physics2D.RaycastAll(startPos, normalized, distance);
		ShieldTestResult result = default(ShieldTestResult);
		RaycastHit2D[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			RaycastHit2D raycastHit2D = array2[i];
			if (raycastHit2D.collider.gameObject.layer == LayerMask.NameToLayer("Shield"))
			{
				Triggerable2DColliderRelay colliderRelay = GameObjectExtensions.GetColliderRelay(raycastHit2D.collider.gameObject);
				// Skips shields whose collider relay lists the shooter among its tracked entities.
				if (!colliderRelay.TrackedEntities.Contains(ShootingEntity))
				{
					// Each qualifying hit overwrites the result, so the one returned is the last
					// qualifying entry in the array.
					result = new ShieldTestResult
					{
						ShieldIsInTheWay = (raycastHit2D.collider != null),
						HitPos = raycastHit2D.point,
						ShieldEntity = ((!(raycastHit2D.collider != null)) ? null : raycastHit2D.collider.gameObject.GetComponent<Entity>())
					};
				}
			}
		}
		return result;
	}

	public override void Reset()
	{
		base.Reset();
		OnDestroyProjectile -= DestroyProjectile;
		// Checks the field directly to avoid the getter's warning when no target was set.
		if (_targetEntity != null)
		{
			TargetEntity.Model.OnDestroyed -= HandleEntityDestroyed;
		}
		if (Renderer != null)
		{
			Renderer.enabled = true;
		}
		if (DeactivateOnHitEffectsGrp != null)
		{
			DeactivateOnHitEffectsGrp.SetActive(true);
		}
		base.enabled = true;
		LifetimeWatch = null;
		TargetEntity = null;
		ShootingEntity = null;
		ShootingAtShield = false;
	}
}
