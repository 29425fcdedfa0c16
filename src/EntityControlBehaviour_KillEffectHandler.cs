/*
 * Runs one configured death effect when this entity's health reaches zero. Setup subscribes to the
 * model's health-updated event and builds a condition checker from Conditions. Each later health
 * update at or below zero calls HandleKilled. HandleKilled skips destroyed models and entities
 * that fail the checker, then switches on Type. Health updates can keep arriving at zero, so the
 * Suicide and DealDamage branches guard against repeats, one through a GenericData flag and one
 * through DeathDamageScheduled. OnDestroyBehaviour removes the health subscription again.
 */
using System;
using System.Collections.Generic;
using MisaLio.Base;
using UnityEngine;

public class EntityControlBehaviour_KillEffectHandler : EntityBehaviourBase<EntityController>
{

	/// <summary>
	/// Multiplier handed to CameraShake.Shake by the ShakeCamera type.
	/// </summary>
	public float CameraShakeFactor = 1f;

	/// <summary>
	/// Delay handed to Invoker.InvokeAction before the SpawnUnits type creates its unit.
	/// </summary>
	public float SpawnDelay;

	public DestroyBehaviourType Type;


	public bool UseAlternateSpawn;

	/// <summary>
	/// Each HasOwner or HasNoOwner entry adds one named check to the checker; None entries add
	/// nothing.
	/// </summary>
	public List<ConditionType> Conditions;
	private ConditionChecker<Entity> ConditionChecker;
	/// <summary>
	/// Makes sure the DealDamage type schedules its area damage once, even though HandleKilled can
	/// run on every update while health stays at zero.
	/// </summary>
	private bool DeathDamageScheduled;

	public override string BehaviourId
	{
		get
		{
			return "KillEffect";
		}
	}

	protected override void Setup(EntityModel model, EntityController behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		// Cleared on every Setup, so a fresh setup can schedule death damage again.
		DeathDamageScheduled = false;
		Model.OnCurrentHealthUpdated += HandleHealthChanged;
        SetupConditionChecker();
    }

    private void SetupConditionChecker()
    {
        ConditionChecker = new ConditionChecker<Entity>();
        ConditionChecker.Setup();
        foreach(ConditionType conditionType in Conditions)
        {
            switch (conditionType)
            {
                case ConditionType.None:
                    break;
                case ConditionType.HasOwner:
                    {
                        ConditionChecker.AddCondition("HasOwner", (ownEntity) => {
                            // Owned means any slot other than Neutral; HasNoOwner below is the
                            // exact opposite test.
                            return ownEntity.Model.PlayerSlotBelongingTo != PlayerSlot.Neutral;
                        });
                        break;
                    }
                case ConditionType.HasNoOwner:
                    {
                        ConditionChecker.AddCondition("HasNoOwner", (ownEntity) => {
                            return ownEntity.Model.PlayerSlotBelongingTo == PlayerSlot.Neutral;
                        });
                        break;
                    }
            }
        }
    }

	private void HandleHealthChanged(Entity entity, float oldValue, float newValue, bool self)
	{
		// Reads Model.CurrentHealth instead of newValue and reacts to every update at or below
		// zero, not only the drop through zero.
		if (Model.CurrentHealth <= 0)
		{
			HandleKilled();
		}
	}

	private void HandleKilled()
	{
		// An entity that is already destroyed gets no further death effect.
		if (Model.IsDestroyed)
		{
			return;
		}

        bool conditionPass = ConditionChecker.Evaluate(Model.OwnEntity);
        if (!conditionPass)
        {
            return;
        }

		switch (Type)
		{
		case DestroyBehaviourType.DestroyUnit:
			Model.Kill();
			break;
		case DestroyBehaviourType.SwitchSide:
			SwitchToOtherPlayer();
			break;
		case DestroyBehaviourType.Suicide:
			// The flag lives in the model's GenericData and is set by DealSuicideDamage, so the
			// suicide event fires once per entity.
			if (!Model.GenericData.GetBool("DealtSuicideDamage"))
			{
				DealSuicideDamage();
			}
			break;
		case DestroyBehaviourType.ShakeCamera:
			ShakeCamera();
			break;
		case DestroyBehaviourType.SpawnUnits:
			SpawnUnits();
			break;
		case DestroyBehaviourType.DealDamage:
			if (!DeathDamageScheduled)
			{
				DeathDamageScheduled = true;
				DealOnDeathDamage();
			}
			break;
		case DestroyBehaviourType.RemoveOwnership:
			RemoveOwnership();
			break;
		default:
			// Types without a case above end here and only log an error.
			UnityEngine.Debug.LogError("KilLEffectHandler: Unhandled DestroyBehaviourType: " + Type);
			break;
		}
	}

	/// <summary>
	/// Resets the conquer state and sets health to 1 with zero shield, which keeps health above the
	/// zero check in HandleKilled. It then hands the entity to Neutral. The inactive flag is only
	/// set when GenericData already has that field.
	/// </summary>
	private void RemoveOwnership()
	{
		Model.CurrentConquerOwner = OwnerType.NoOne;
		Model.SetConquerStatus(0f);

		Model.SetHealth(1f, 0f, false, false);
		Model.SwitchPlayer (PlayerSlot.Neutral);

		if (Model.GenericData.HasField ("InactiveAfterGettingKilled")) {
			Model.GenericData.SetBool ("InactiveAfterGettingKilled", true);
		}
	}

	/// <summary>
	/// Captures the slots, damage definition and position now, so the delayed hit uses the values
	/// from the moment of death. Index 0 is the default; with IncreaseDeathDamageOverLifetime, a
	/// stored index of 2 picks the third definition. FireDeathDamageDealt fires right away, before
	/// the delay.
	/// </summary>
	private void DealOnDeathDamage()
	{
		float delay = Model.EntityConfig.DeathDamageDelay;
		PlayerSlot slotOfAttacker = Model.PlayerSlotBelongingTo;
		PlayerSlot slotOtPlayer = Player.GetEnemySlotForSlot(Model.PlayerSlotBelongingTo);
		WeaponEffectDefinition dmgDef = Model.EntityConfig.OnDeathDamageDefs[0];
		if (Model.EntityConfig.IncreaseDeathDamageOverLifetime)
		{
			int dmgIndex = Model.GenericData.GetInt("CurrentDeathDamageFactorIndex");
			dmgDef = Model.EntityConfig.OnDeathDamageDefs[dmgIndex];
		}
		Vector3 pos = Model.OwnEntity.transform.position;
		Model.FireDeathDamageDealt(dmgDef);

		// Runs on the shared CoroutineManager instead of this component.
		CoroutineManager.Instance.RunCoroutine(Co_DealDamageAfterDelay(delay, slotOfAttacker, slotOtPlayer, dmgDef, pos));
	}

	/// <summary>
	/// After the wait, damages enemies around the captured position and only then removes the
	/// model.
	/// </summary>
	private System.Collections.IEnumerator Co_DealDamageAfterDelay(float delay, PlayerSlot playerSlot, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef, Vector3 pos)
	{
		yield return new WaitForSeconds(delay);
		AreaDamageHandler dmgHandler = new AreaDamageHandler();
		dmgHandler.Setup(Model.OwnEntity, playerSlot, enemySlot, dmgDef, null, null);
		dmgHandler.DamageAllEnemyEntitiesAtLocation(pos);
		Model.Remove();
	}

	/// <summary>
	/// Defers the whole spawn by SpawnDelay, so the spawn level, slot and body position are read
	/// when the action runs, not when death happened. In both setups the creation callback destroys
	/// the spawner once its unit exists. The alternate path also flags the new entity's GenericData
	/// and fires its drop call.
	/// </summary>
	private void SpawnUnits()
	{
		Invoker.InvokeAction(delegate
		{
			int spawnLevel = Model.EntityConfig.SpawnLevel;
			UnitSpawner unitSpawner = new UnitSpawner();
			if (UseAlternateSpawn)
			{
				unitSpawner.Setup(Model.OwnEntity, () => spawnLevel, delegate(Entity createdEntity)
				{
                    createdEntity.Model.GenericData.SetBool(EntityModel.GenericDataEntries.UseAlternativeSpawn, true);
                    createdEntity.Model.FireOnSpecificDropCall();
                    unitSpawner.Destroy();
				});
			}
			else
			{
				unitSpawner.Setup(Model.OwnEntity, () => spawnLevel, delegate
				{
					unitSpawner.Destroy();
				});
			}
			PlayerSlot playerSlot = Model.PlayerSlotBelongingTo;
			string uid = Model.EntityConfig.OnDeathUnitSpawnId;
			Vector3 currentPos = Model.Body.transform.position;
			unitSpawner.SpwanUnit(playerSlot, uid, currentPos, false);
		}, SpawnDelay);
	}

	private void ShakeCamera()
	{
		if (CameraShake.Instance != null)
		{
			CameraShake.Instance.Shake(CameraShakeFactor);
		}
		else
		{
			Debug.Log("Missing Camera Shake");
		}
	}

	private void DealSuicideDamage()
	{
		Model.GenericData.SetBool("DealtSuicideDamage", true);
		Model.FireOnSuicideDamage();
	}

	/// <summary>
	/// Gives the entity to the last player who dealt damage. It is revived right away unless
	/// NeedsToRecoverAfterSwitch is set; EntityControlBehaviour_RecoverAfterPlayerSwitch sets that
	/// flag and revives the entity itself later.
	/// </summary>
	private void SwitchToOtherPlayer()
	{
        Debug.Log("Switching to other side: " + Model.LastPlayerDealingDamage);
        Model.SwitchPlayer(Model.LastPlayerDealingDamage);
        if (!Model.GenericData.GetBool("NeedsToRecoverAfterSwitch"))
        {
            Model.Revive();
        }
	}

	protected override void OnDestroyBehaviour()
	{
		Model.OnCurrentHealthUpdated -= HandleHealthChanged;
	}

	public enum ConditionType
	{
		None,
		HasOwner,
		HasNoOwner
	}

	public enum DestroyBehaviourType
	{
		DestroyUnit,
		SwitchSide,
		Suicide,
		ShakeCamera,
		SpawnUnits,
		DealDamage,
		RemoveOwnership,
		MarkAsInactive
	}
}
