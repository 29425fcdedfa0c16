/*
 * SwarmPosition is a slot near a master that holds at most one minion. The minion behaviour makes
 * an entity follow its master. It flies to its swarm slot while the master has a target and back
 * to its return transform when not. It dies when it reaches home or when the master is destroyed.
 * Model events drive all of this: a swarm position change sets the move target, a master change
 * rewires subscriptions, and a go-home change picks home or slot.
 */
using System;
using UnityEngine;

[Serializable]
public class SwarmPosition
{
	public Transform SwarmTargetPos;
	public Entity MinionAtPos;
	/// <summary>
	/// A slot is free exactly when no minion is assigned; EntityControlBehaviour_MinionControl
	/// clears MinionAtPos when its minion is destroyed.
	/// </summary>
	public bool PositionIsFree
	{
		get
		{
			return MinionAtPos == null;
		}
	}
	
}

public class EntityControlBehaviour_Minion : EntityBehaviourBase<EntityController>
{

	public Entity MasterEntity;
	public SwarmPosition CurrentSwarmPosition;

	public override string BehaviourId
	{
		get
		{
			return "Minion";
		}
	}

	public Entity AttackTargetOfMaster {
		get {
			return MasterEntity.Model.CurrentAggroTarget;
		}
	}

	public bool ReturnHome {
		get {
			return AttackTargetOfMaster == null;
		}
	}

	protected override void Setup(EntityModel model, EntityController behaviourHandler){
		base.Setup (model, behaviourHandler);

		Model.OnSwarmPositionChanged += HandleSwarmPositionChanged;
		Model.OnMasterEntityChanged += SetupForNewMaster;
		Model.OnMinionGoHomeChanged += HandleMinionGoHomeChanged;
		// Own transform is only the default; EntityControlBehaviour_MinionControl replaces it with
		// its spawn position.
		Model.MinionReturnTrans = Model.OwnEntity.transform;
	}

	private void HandleSwarmPositionChanged(SwarmPosition newPos)
	{
		CurrentSwarmPosition = newPos;
		Model.CurrentMoveTarget = CurrentSwarmPosition.SwarmTargetPos.gameObject;
	}

	/// <summary>
	/// Unsubscribing from the old master first means setting the same master again still leaves one
	/// subscription per event. The call at the end syncs target and go-home state right away,
	/// without waiting for the master's next event.
	/// </summary>
	private void SetupForNewMaster(Entity newMasterEntity)
	{
		// Remove old Handler
		if(MasterEntity != null)
		{
			MasterEntity.Model.OnStartAttacking -= UpdateAttackTarget;
			MasterEntity.Model.OnStopAttacking -= UpdateAttackTarget;
			MasterEntity.Model.PrimaryWeaponAttackHandler.OnTargetChanged -= UpdateAttackTarget;
			MasterEntity.Model.OnDestroyed -= HandleMasterDied;
		}

		// Add new Handler
		MasterEntity = newMasterEntity;
		MasterEntity.Model.OnStartAttacking += UpdateAttackTarget;
        MasterEntity.Model.PrimaryWeaponAttackHandler.OnTargetChanged += UpdateAttackTarget;
		MasterEntity.Model.OnStopAttacking += UpdateAttackTarget;
		MasterEntity.Model.OnDestroyed += HandleMasterDied;
        UpdateAttackTarget(MasterEntity.Model.PrimaryWeaponAttackHandler.CurrentAttackTarget);
	}

	private void HandleMasterDied(Entity masterEntity)
	{
		Debug.Log ("Master died -.- ");
		Model.ReduceHealthToZero ();
	}

	/// <summary>
	/// The parameter is ignored. Every attack handler gets the master's primary weapon target, and
	/// a null target sets MinionGoHome.
	/// </summary>
	private void UpdateAttackTarget(Entity masterEntity)
	{

		Model.AttackHandlers.ForEach(x=>
			{
                x.MinionSetCurrentTarget(MasterEntity.Model.PrimaryWeaponAttackHandler.CurrentAttackTarget);
            });
		Model.MinionGoHome = (MasterEntity.Model.PrimaryWeaponAttackHandler.CurrentAttackTarget == null);
	}

	private void HandleMinionGoHomeChanged(bool goHome)
	{
		if(goHome)
		{
			Model.CurrentMoveTarget = Model.MinionReturnTrans.gameObject;
		}
		else if(Model.MinionSwarmPos != null)
		{
			Model.CurrentMoveTarget = Model.MinionSwarmPos.SwarmTargetPos.gameObject;
		}
	}

	protected override void UpdateBehaviour()
	{
		// Dying within 0.5 units of home while going home is how a minion docks;
		// EntityControlBehaviour_MinionControl counts such a death as a return to the hangar.
		if(Model.MinionGoHome)
		{
			float distanceToHome = Vector3.Distance(Model.OwnEntity.transform.position,Model.MinionReturnTrans.position);
			if(distanceToHome < 0.5f)
			{
				Model.ReduceHealthToZero();
			}
		}
	}

	/// <summary>
	/// Unhooks from both the master and the own model so no handler outlives the minion.
	/// </summary>
	protected override void HandleUnitDesroyed(Entity obj)
	{
		if(MasterEntity != null)
		{
			MasterEntity.Model.OnStartAttacking -= UpdateAttackTarget;
			MasterEntity.Model.OnStopAttacking -= UpdateAttackTarget;
			MasterEntity.Model.PrimaryWeaponAttackHandler.OnTargetChanged -= UpdateAttackTarget;
			MasterEntity.Model.OnDestroyed -= HandleMasterDied;
		}

		Model.OnSwarmPositionChanged -= HandleSwarmPositionChanged;
		Model.OnMasterEntityChanged -= SetupForNewMaster;
		Model.OnMinionGoHomeChanged -= HandleMinionGoHomeChanged;
	}

		
}
