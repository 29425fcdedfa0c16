/*
 * Plays a nuke launch and deals its area damage. Setup places the launch object at the player's
 * main base, or 1.5 units along z from its left silo spawn point if there is one. It sets the
 * animator's tier and lock, and hooks Destroy to the animator's finished state. It also prepares
 * an AreaDamageHandler from the spell config and scales the indicator to the damage radius.
 * DealDamage hits enemies at the entity's position; after the finished state, the nuke waits
 * DelayBeforeDestroy and kills itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntityControlBehaviour_NukeHandler : EntityBehaviourBase<EntityController>
{

	public Animator MainAnimator;
	public int NukeLevel;
	public GameObject LaunchNukeObject;
	public float DelayBeforeDestroy;
	public GameObject Indicator;
	public GameObject ExplosionEffectOnHit;
	private AreaDamageHandler DamageHandler;

	public override string BehaviourId
	{
		get
		{
			return "NukeHandler";
		}
	}

	protected override void Setup(EntityModel model, EntityController behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		Player player = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
		Entity mainbase = player.MainBase;

		// Without a main base, the rest of setup is skipped, including the animator hook-up and
		// the damage handler.
		if(mainbase == null)
		{
			return;
		}

		GameObject silo = mainbase.Model.GenericData.GetFieldValue<GameObject>("LeftSiloSpawnPos");
		Vector3 pos = mainbase.transform.position;
		if (silo != null) {
			pos = silo.transform.position + new Vector3 (0f, 0f, 1.5f);
		}
		LaunchNukeObject.transform.position = pos;
		MainAnimator.SetInteger ("tier", NukeLevel);
		MainAnimator.SetBool ("lock", true);
		MainAnimator.GetBehaviour<AnimatorFinished> ().OnStateEntered += Destroy;

		DamageHandler = new AreaDamageHandler ();
		DamageHandler.Setup (Model.OwnEntity, Model.PlayerSlotBelongingTo, Player.GetEnemySlotForSlot (Model.PlayerSlotBelongingTo), Model.EntityConfig.SpellConfig.WeaponEffectDefinition, null, null);

		float areaRadius = Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;
		Indicator.transform.localScale = new Vector3 (areaRadius, areaRadius, areaRadius);
	}

	private void Destroy()
	{
		// Unhooks first so a repeated state entry cannot start a second kill coroutine.
		MainAnimator.GetBehaviour<AnimatorFinished> ().OnStateEntered -= Destroy;
		StartCoroutine (Co_WaitBeforeKill ());
	}

	private System.Collections.IEnumerator Co_WaitBeforeKill()
	{
		yield return new WaitForSeconds (DelayBeforeDestroy);
		Model.Kill ();


	}

	/// <summary>
	/// Damage and effect are centred on the entity's own position, not on the launch object.
	/// </summary>
	public void DealDamage()
	{
		if (ExplosionEffectOnHit != null) {
			UnityEngine.Object.Instantiate (ExplosionEffectOnHit, Model.OwnEntity.transform.position, Quaternion.identity);
		}

		DamageHandler.DamageAllEnemyEntitiesAtLocation (Model.OwnEntity.transform.position);
		Model.FireGenericEvent ("NukeImpactDamage", null);
	}
}
