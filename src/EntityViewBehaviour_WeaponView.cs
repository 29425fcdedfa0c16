using System;
using System.Collections.Generic;
using UnityEngine;
using TrueSync;
using Photon;
using Warzone.Helper;

/// <summary>
/// Shows a unit's weapon: turns it toward the current attack target, reports the up/down aim, plays
/// shooting audio and spawns muzzle effects from the attack handler's events.
/// </summary>
public class EntityViewBehaviour_WeaponView : EntityBehaviourBase<EntityView>
{
	private const string LOG_TAG = "EntityViewBehaviour_WeaponView";
	public AttackHandler MyAttackHandler;
	public List<GameObject> WeaponAttackEffects = new List<GameObject>();
	public List<Transform> WeaponAttackEffectLocations = new List<Transform>();
	public bool RotateTurret = true;
	public bool RotateTurretWhileNotAttacking = true;

	public ShootAudioType ShootAudioType;

	public AudioSource ShootAudioSourceStart;
	public AudioSource ShootAudioSourceLoop;
	public AudioSource ShootAudioSourceStop;

	public bool HideWeaponWhenBelongingToFilteredPlayer;
	public bool ChangeWeaponVisiblityOnlyWhenHidden;

	public bool UseDistanceOffsetWhenAiming;
	public float OffsetFactor;

	public List<int> WeaponEffectsToApplyAttackHandlerRotationTo = new List<int>();

	public bool InvertRotationIfBelongingToOtherPlayer;
	public Transform RotationTarget;

	public string SpecificLateralAngleTarget = string.Empty;

	public override string BehaviourId
	{
		get { return "WeaponView"; }
	}

	/// <summary>
	/// Upper bound for the rotation speed, replaced in Setup by the attack handler's turret
	/// rotation speed.
	/// </summary>
	private FP RotationSpeedMax = 5;
	private double RotationSpeedMaxLog;
	/// <summary>
	/// Floor for the rotation speed; after an overshoot the speed never drops below this.
	/// </summary>
	private readonly FP ROTATION_SPEED_START = 5;
	/// <summary>
	/// The timer is used as an exponent, so the speed grows as e^timer; starting at 3 gives about
	/// 20 degrees per second.
	/// </summary>
	private readonly int ROTATION_TIMER_START = 3;

	private Vector3 StartingDirection;

	private float RotationTimer;
	private float CurrentRotationSpeed;
	private float RotationLastFrame;

	protected override void Setup(EntityModel model, EntityView behaviourHandler)
	{
		base.Setup(model, behaviourHandler);

		// Captured once as the rest orientation the turret returns to when there is no target.
		StartingDirection = MyAttackHandler.transform.localEulerAngles;

		MyAttackHandler.OnAttacking += HandleAttacking;
		MyAttackHandler.OnTargetChanged += HandleTargetChanged;
		MyAttackHandler.OnProjectileFired += HandleShot;
		MyAttackHandler.OnDealtMeleeDamage += HandleMeleeAttack;

		RotationSpeedMax = MyAttackHandler.TurretRotationSpeed;
		// The timer is capped at ln(max speed), so e^timer never exceeds the max speed; with a max
		// of 90 the cap is about 4.5.
		RotationSpeedMaxLog = Math.Log(RotationSpeedMax.AsFloat());

		Model.OnSwitchPlayerSide += HandlePlayerSideSwitched;

		CurrentRotationSpeed = ROTATION_SPEED_START.AsFloat();
		RotationTimer = ROTATION_TIMER_START;

		// Passing true applies visibility at once, even when changes are normally delayed until
		// the model is hidden.
		CheckIfWeaponMeshShouldBeHidden(true);
	}

	protected override void UpdateBehaviour()
	{
		if (!IsEnabled)
		{
			return;
		}

        if (Model.IsDestroyed)
        {
            return;
        }

        // The checks below only skip rotation; the behaviour stays enabled and resumes on the next
        // update.
        if (Model.CurrentActionState == EntityActionState.Deploying) // This needs to be checked via actionstate instead of (blocking) idleActiveFlags. flags are not set when loading into game and spawning entity directly into deploying state.
        {
            // Entity is in Deploy-Animation prior to transition into Idle. We do not want to rotate towards an attack target until the unit is in Idle.
            return;
        }

        // Do not rotate the weapon while being stunned
        if (Model.IsStunned)
        {
            return;
        }

		RotateTowardsTarget();
	}

	private void RotateTowardsTarget()
	{
		// A dashing unit keeps its current weapon orientation.
		bool isDashing = Model.GenericData.GetBool("Dashing");
		if (Model.CurrentActionState == EntityActionState.HeldByPlayer)
		{
			return;
		}

		if (isDashing)
		{
			return;
		}

		if (!RotateTurretWhileNotAttacking && Model.CurrentActionState != EntityActionState.Attacking)
		{
			// Entity does not rotate turret while not attacking. Return.
			return;
		}

		if (!RotateTurret)
		{
			return;
		}

		// Determine target angle for turret rotation
		var targetAngle = StartingDirection;
		float targetRotationDistance = 0;

		if (MyAttackHandler.CurrentAttackTarget != null)
		{
			// If the entity has a valid target, get target rotation angle towards target
			targetAngle = MyAttackHandler.CurrentAttackTarget.transform.position - MyAttackHandler.transform.position;

			// The angle is measured against the weapon's up axis, so up is treated as the barrel
			// direction.
			targetRotationDistance = VectorHelper.SignedAngleBetween(targetAngle, MyAttackHandler.transform.up);
		}
		else
		{
			// If the entity does not have a valid target, get target rotation angle towards default (up or left)
			var targetDirV2 = new Vector2(Mathf.Sin(Mathf.Deg2Rad * targetAngle.z), Mathf.Cos(Mathf.Deg2Rad * targetAngle.z));
			// Both directions are built from the local Z euler angle, so only rotation in the 2D
			// plane is compared.
			var currentDirV2 = new Vector2(Mathf.Sin(Mathf.Deg2Rad * MyAttackHandler.transform.localEulerAngles.z), Mathf.Cos(Mathf.Deg2Rad * MyAttackHandler.transform.localEulerAngles.z));

			targetRotationDistance = -VectorHelper.Vec2SignedAngleBetween(targetDirV2, currentDirV2);
		}

		// The following is to determine if the target rotation angle has switched side since last frame (by overshooting)
		if (Mathf.Sign(RotationLastFrame) != Mathf.Sign(targetRotationDistance))
		{
			RotationTimer = ROTATION_TIMER_START;
		}
		else
		{
			// While the sign holds, speed ramps up as e^timer, never below the start speed.
			CurrentRotationSpeed = Mathf.Max((float)Math.Exp(RotationTimer), ROTATION_SPEED_START.AsFloat());
		}

		// Advances after the speed is read, so the new timer value takes effect next frame.
		RotationTimer = Mathf.Min(RotationTimer + Time.deltaTime, (float)RotationSpeedMaxLog);


		RotationLastFrame = targetRotationDistance;
		int rotDir = targetRotationDistance > 0 ? 1 : -1;
		// At zero distance the turret is already aligned and nothing is rotated.
		if (targetRotationDistance != 0)
		{
			var calcRotation = rotDir * Time.deltaTime * CurrentRotationSpeed;
			// A step larger than the remaining angle would overshoot, so the turret snaps to the
			// end orientation instead.
			if (Mathf.Abs(calcRotation) > Mathf.Abs(targetRotationDistance))
			{
				if (MyAttackHandler.CurrentAttackTarget == null)
				{
					// If overshooting, we set the weapon back to starting orientation if target is null
					MyAttackHandler.transform.localRotation = MyAttackHandler.StartingRot;
				}
				else
				{
					// If overshooting, we set the weapon to exact rotation towards target if an attack target exists
					MyAttackHandler.transform.Rotate(new Vector3(0, 0, targetRotationDistance));
				}
			}
			else
			{
				MyAttackHandler.transform.Rotate(new Vector3(0, 0, calcRotation));
			}
		}

		UpdateLateralAngle();
	}

	/// <summary>
	/// Updates the weapons lateral angle (up and down) for an influencing element on the weapon,
	/// such as a target dummy rotation element.
	/// </summary>
	private void UpdateLateralAngle()
	{
		if (MyAttackHandler.CurrentAttackTarget != null)
		{
			var target = MyAttackHandler.CurrentAttackTarget;
			var dirTarget = target.Model.Body.transform.position - MyAttackHandler.transform.position;
			var vecXZOnly = dirTarget;
			// Z is the up axis here, so zeroing it leaves the flat direction and the angle between
			// the two is the elevation.
			vecXZOnly.z = 0; // Setting only the XZ-acis to 0 and leaving the up-axis in place allows for thre calculation of lateral angle towards the target.

			var lateralAngle = Vector3.Angle(dirTarget, vecXZOnly);
			// Vector3.Angle is never negative; a target above the weapon gets a negative angle.
			if (dirTarget.z > 0) lateralAngle = -lateralAngle;
			if (UseDistanceOffsetWhenAiming)
			{
				var distance = dirTarget.magnitude;
				// Adds elevation in proportion to distance; with OffsetFactor 0.5, a target 10
				// units away adds 5 degrees.
				var offset = distance * OffsetFactor;
				lateralAngle = lateralAngle + offset;
			}
			Model.FireOnWeaponAimChanged(MyAttackHandler, lateralAngle, SpecificLateralAngleTarget);
		}
		else
		{
			// Set to starting dummy orientation
			Model.FireOnWeaponAimChanged(MyAttackHandler, 0, string.Empty);
		}
	}

	/* Cleanup method for behaviour when entity is destroyed. Unsubscribe from all events that this behaviour has subscribed to! */
	protected override void OnDestroyBehaviour()
	{
		MyAttackHandler.OnAttacking -= HandleAttacking;
		MyAttackHandler.OnTargetChanged -= HandleTargetChanged;
		MyAttackHandler.OnProjectileFired -= HandleShot;
	}

	protected override void HandleEntityDropped()
	{
	}

	private void HandleAttacking(Entity targetEntity)
	{
		if (targetEntity != null)
		{
			UpdatePlaySound();
		}
	}

	private void UpdatePlaySound()
	{
		if (ShootAudioSourceLoop == null)
		{
			return;
		}

		if (ShootAudioSourceLoop.isPlaying)
		{
			return;
		}

		ShootAudioSourceLoop.Play();

		if (ShootAudioType == ShootAudioType.StartContinuousStop && ShootAudioSourceStart != null)
		{
			ShootAudioSourceStart.Play();
		}
	}

	private void HandleTargetChanged(Entity entity)
	{
		if (entity == null)
		{
			// We have no more attack target. Therefore, stop shooting audio.
			if (ShootAudioSourceLoop == null)
			{
				return;
			}

			ShootAudioSourceLoop.Stop();

			if (ShootAudioType == ShootAudioType.StartContinuousStop && ShootAudioSourceStop != null)
			{
				ShootAudioSourceStop.Play();
			}
		}
	}

	private void HandleMeleeAttack()
	{
		for (int i = 0; i < WeaponAttackEffects.Count; i++)
		{
			SpawnEffects(i);
		}
	}

	private void HandleShot(int currentMuzzle)
	{
		SpawnEffects(currentMuzzle);
	}


	private void SpawnEffects(int currentMuzzle)
	{
		if ((WeaponAttackEffects.Count > currentMuzzle) && (WeaponAttackEffectLocations.Count > currentMuzzle))
		{
			// Effects and locations are matched by index; a muzzle index beyond either list spawns
			// nothing.
			var effect = WeaponAttackEffects[currentMuzzle];
			var effectLocation = WeaponAttackEffectLocations[currentMuzzle];


            // Check if poolable
            var theObject = effect.GetComponentWithInterface<IPoolable>();
            if (theObject == null)
            {
                Debug.LogError("ProjectileBase: There was an error when getting a poolable element: " + effect.name);
            }

            var obj = AssetProvider.Instance.GetAsset(theObject);
            var createdObject = obj.GetRootObject();
			createdObject.transform.position = effectLocation.position;
			createdObject.transform.rotation = effectLocation.rotation;

			// For the listed muzzles, the effect follows the turret's rotation instead of the
			// location transform's rotation.
			if (WeaponEffectsToApplyAttackHandlerRotationTo.Contains(currentMuzzle))
			{
				createdObject.transform.rotation = MyAttackHandler.transform.rotation;
			}
		}
	}

	private void HandlePlayerSideSwitched(Entity ignoredEntity, PlayerSlot oldPlayer, PlayerSlot newPlayer)
	{
		CheckIfWeaponMeshShouldBeHidden();

		if (InvertRotationIfBelongingToOtherPlayer)
		{
			// Invert weapon rotation if belonging to other player
			if (Model.PlayerSlotBelongingTo != GameManager.Instance.LocalPlayerFaction)
			{
				// A 180-degree turn about Z flips the weapon to face the other way.
				RotationTarget.localRotation = Quaternion.Euler(0, 0, 180);
			}
			else
			{
				RotationTarget.localRotation = Quaternion.Euler(0, 0, 0);
			}
		}
	}

	private void CheckIfWeaponMeshShouldBeHidden(bool hideImmediate = false)
	{
		if (!HideWeaponWhenBelongingToFilteredPlayer)
		{
			return;
		}

		// Visible only when the owning side is in the attack config's player filter.
		var shouldBeVisible = MyAttackHandler.AttackConfig.PlayerSideFilter.Contains(Model.PlayerSlotBelongingTo);

		if (ChangeWeaponVisiblityOnlyWhenHidden && !hideImmediate)
		{
			// Only change visiblity when in hidden state
			if (Model.AnimatorState == AnimatorState.Hidden)
			{
				// Model is in "Hidden" state. Therefore it can be directly updated
				MyAttackHandler.SetMeshVisibility(shouldBeVisible);
			}
			else
			{
				// Model is not in hidden state. Delay update until model is in hidden state.
				TempWeaponMeshNewVisState = shouldBeVisible;
				// The handler unsubscribes itself on the next Hidden state. Each delayed call adds
				// another subscription, and the last stored state is the one applied.
				Model.OnAnimatorStateChanged += ChangeWeaponVisStateOnModelHidden;
			}
		}
		else
		{
			// Change visibility immediately
			MyAttackHandler.SetMeshVisibility(shouldBeVisible);
		}


	}

	bool TempWeaponMeshNewVisState;
	private void ChangeWeaponVisStateOnModelHidden(AnimatorState newState)
	{
		if (newState == AnimatorState.Hidden)
		{
			Model.OnAnimatorStateChanged -= ChangeWeaponVisStateOnModelHidden;
			MyAttackHandler.SetMeshVisibility(TempWeaponMeshNewVisState);
		}
	}

	protected override void BehaviourDisabled()
	{
		if (ShootAudioSourceStart != null) { ShootAudioSourceStart.Stop(); }
		if (ShootAudioSourceLoop != null) { ShootAudioSourceLoop.Stop(); }
		if (ShootAudioSourceStop != null) { ShootAudioSourceStop.Stop(); }
	}

	protected override void HandleUnitDesroyed(Entity obj)
	{
		MyAttackHandler.OnAttacking -= HandleAttacking;
		MyAttackHandler.OnTargetChanged -= HandleTargetChanged;
		MyAttackHandler.OnProjectileFired -= HandleShot;
	}
}
