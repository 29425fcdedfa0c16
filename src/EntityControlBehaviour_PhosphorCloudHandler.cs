/*
 * Deals repeated area damage from a cloud for the spell's lifetime. A ghost only sizes its
 * position indicator and does nothing in updates. A real cloud shows its damage visuals and starts
 * a Stopwatch with lifetime and attack-speed intervals; each interval deals damage. When the time
 * is up, the stop animation plays, and the animator's finished state kills the entity. The first
 * hit also fires an impact event and switches the weapon effect to stat-mod damage only.
 */
using UnityEngine;
using TrueSync;
using Warzone.Systems;

public class EntityControlBehaviour_PhosphorCloudHandler : EntityBehaviourBase<EntityController>
{
	public GameObject PosIndicator;
	public GameObject DamageIndicator;
	public GameObject EffectObject;
	public Animator DamageAnimator;

	private Stopwatch DealDamageWatch;
	private int DamageCounter;
	private AreaDamageHandler DamageHandler;

	public override string BehaviourId
	{
		get
		{
			return "PhosphorCloudHandler";
		}
	}

	protected override void Setup(EntityModel model, EntityController behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		float effectRadius = Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;
		if(Model.IsGhost){
			PosIndicator.transform.localScale = new Vector3(effectRadius, effectRadius, effectRadius);
			return;
		}

		DamageIndicator.transform.localScale = new Vector3(effectRadius, effectRadius, effectRadius);
		PosIndicator.SetActive(false);
		DamageIndicator.SetActive(true);
		EffectObject.SetActive(true);

		DealDamageWatch = new Stopwatch();
		float lifeTime = Model.EntityConfig.LifeTime.AsFloat();
		float attackSpeed = Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat();
		// The spread values use the same lifetime and attack speed as the stopwatch intervals.
		Model.EntityConfig.SpellConfig.WeaponEffectDefinition.SetSpreadEffectValues(lifeTime, attackSpeed);
		DealDamageWatch.StartWithIntervals(Model.EntityConfig.LifeTime.AsFloat(), Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat());
		DealDamageWatch.OnIntervalReached += HandleAttackIntervalReached;
		DealDamageWatch.OnTimeIsUp += HandleLifeTimeOver;

		DamageHandler = new AreaDamageHandler();
		DamageHandler.Setup(Model.OwnEntity, Model.PlayerSlotBelongingTo, Player.GetEnemySlotForSlot(Model.PlayerSlotBelongingTo), Model.EntityConfig.SpellConfig.WeaponEffectDefinition, null, null);

		DamageAnimator.GetBehaviour<AnimatorFinished> ().OnStateEntered += HandleEffectStopped;
	}

	protected override void UpdateBehaviour ()
	{
		if(Model.IsGhost){
			return;
		}
		base.UpdateBehaviour ();
		// The stopwatch is advanced by hand here, so its interval and time-up events fire from
		// inside this update.
		DealDamageWatch.UpdateTime();
	}

	private void HandleAttackIntervalReached()
	{
		DealDamage();
		DamageCounter ++;
	}

	private void HandleLifeTimeOver()
	{
		StopEffect ();
	}

	private void DealDamage()
	{
		DamageHandler.DealDamage(DealDamageConfig.GetSimpleConfig(Model.OwnEntity.transform.position));
        // DamageCounter is raised only after DealDamage returns, so this branch runs on the first
        // hit alone.
        if(DamageCounter == 0)
        {
            Model.FireGenericEvent("PhosphorImpactDamage", null);
            WeaponEffectDefinition weaponEffect = Model.EntityConfig.SpellConfig.WeaponEffectDefinition;
            weaponEffect.OnlyUseStatModEffectDamage = true;
            DamageHandler.SetWeaponEffect(weaponEffect);
        }

	}

	/// <summary>
	/// The damage indicator hides at once; the kill waits for the animator to reach its finished
	/// state.
	/// </summary>
	private void StopEffect()
	{
		DamageAnimator.SetTrigger ("stop");
		DamageIndicator.SetActive (false);
	}

	private void HandleEffectStopped()
	{
		Model.Kill ();
	}
}
