/*
 * Raises a value through fixed stages while the entity is deployed, not stunned, and meeting the
 * configured conditions. SetupForValue chooses the stage values, the stage duration and a
 * SetValueAction. For DeathDamageFactorIndex the action writes a generic int; for MoveSpeed it
 * applies a multiplicative stat mod built from ChargeInfo in the config's generic data.
 * UpdateBehaviour starts the stopwatch when the conditions hold and advances it until the last
 * stage. Each expiry calls IncreaseValueAndRestart, which moves to the next stage and resets the
 * watch. Losing the conditions, or a stun in MoveSpeed mode, returns to stage 0.
 */
using System;
using System.Collections.Generic;
using Stratosphere;
using UnityEngine;
using Warzone;
using Warzone.Systems;

public class EntityControlBehaviour_IncreaseValueOverLifetime : EntityBehaviourBase<EntityController> {

	/// <summary>
	/// NotAttacking is checked as the entity's action state being Moving.
	/// </summary>
	public enum IncreaseValConditions{
		None,
		NotAttacking, 
	}

    /// <summary>
    /// Seconds the entity must stay eligible to advance one stage.
    /// </summary>
    private float IncreaseTime;
    public IncreasableValue ValueToIncrease;
	public List<IncreaseValConditions> Conditions;

    /// <summary>
    /// Index into ValuePerStage of the stage currently applied.
    /// </summary>
    private int CurrentSetValueIndex;
    private Stopwatch IncreaseTimeWatch;
    private List<float> ValuePerStage;
    private Action<int> SetValueAction;
    /// <summary>
    /// The MoveSpeed mod currently applied, kept so it can be removed before the next stage's mod
    /// is added.
    /// </summary>
    private StatModDefinition LastAppliedStatModDef;

	private ConditionChecker<Entity> ConditionChecker;

    public override string BehaviourId
    {
        get
        {
            return "IncreaseValueOverLifetime";
        }
    }

    private bool CurrentlyTracking{
        get{
            return IncreaseTimeWatch.IsRunning;
        }
    }

    /// <summary>
    /// With three stages, this is true at index 2 or higher.
    /// </summary>
    public bool MaxValueReached {
        get {
            return CurrentSetValueIndex >= ValuePerStage.Count - 1; 
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        IncreaseTimeWatch = new Stopwatch();
        Model.OnUnitStunned += HandleUnitStunned;
        SetupForValue();
        // Stage 0 is applied at once; this relies on SetupForValue having assigned SetValueAction
        // and ValuePerStage first.
        SetValue(0);
		SetupConditionChecker();
    }

    /// <summary>
    /// Only MoveSpeed reacts to a stun. It clears the charge-attack flag, restarts the stage timer
    /// from zero and drops to stage 0.
    /// </summary>
    private void HandleUnitStunned() {
        switch (ValueToIncrease) {
            case IncreasableValue.MoveSpeed: {
                    Model.GenericData.SetBool("UseChargeAttack", false);
                    StopTimer();
                    IncreaseTimeWatch.Reset();
                    StartTimer();
                    SetValue(0);
                    break;
                }
        }
    }

	private void SetupConditionChecker(){
		ConditionChecker = new ConditionChecker<Entity>();
		ConditionChecker.Setup();

		foreach (IncreaseValConditions cond in Conditions)
		{
			switch (cond)
			{
				case IncreaseValConditions.NotAttacking:
					{
						ConditionChecker.AddCondition("EntityIsMoving",thisEntity => thisEntity.Model.CurrentActionState == EntityActionState.Moving);
						break;
					}

			}
		}
	}

    private void SetupForValue() {
        switch (ValueToIncrease) {
            case IncreasableValue.DeathDamageFactorIndex: {
                    ValuePerStage = new List<float>() {
                        0,
                        1,
                        2
                    };
                    IncreaseTime = Model.EntityConfig.DeathDamageIncreaseTime;
                    // Stores the index itself, so stage 2 writes 2 to
                    // CurrentDeathDamageFactorIndex.
                    SetValueAction = (newValueIndex) => {
                        Model.GenericData.SetInt("CurrentDeathDamageFactorIndex", newValueIndex);
                    };
                    break;
                }
            case IncreasableValue.MoveSpeed: {
                    ChargeInfo info = JsonWrapper.DeserializeObject<ChargeInfo>(Model.EntityConfig.UnparsedGenericData);
                    IncreaseTime = info.ChargeTime;
                    ValuePerStage = info.ChargeStates;
                    // Removes the previous stage's mod, then adds a multiplier from ValuePerStage
                    // and records ChargeState. Any stage above 0 turns the charge attack on.
                    // Returning to 0 while it was on shakes the camera and turns it off.
                    SetValueAction = (newValueIndex) => {
                        if (!string.IsNullOrEmpty(LastAppliedStatModDef.StatName)) {
                            Model.RemoveStatMod(LastAppliedStatModDef);
                        }
                        StatModDefinition statMod = StatModDefinition.GetPermamentModWithName("MoveSpeed", ValuePerStage[newValueIndex], StatModInfluenceType.Multiplicative);
                        Model.GenericData.SetInt("ChargeState", newValueIndex);
                        Model.AddStatMod(statMod, OriginDefinition.GetStandardBehaviourOrigin(BehaviourId, Model.OwnEntity));
                        LastAppliedStatModDef = statMod;
                        if (newValueIndex > 0) {
                            Model.GenericData.SetBool("UseChargeAttack", true);
                        }else if (newValueIndex == 0 && Model.GenericData.GetBool("UseChargeAttack")){
                            CameraShake.Instance.Shake(0.5f);
                            Model.GenericData.SetBool("UseChargeAttack", false);
                        }
                    };
                    break;
                }
            default: {
                    PrintBehaviourMessage("Unhandled ValueType: " + ValueToIncrease.ToString(), LogType.Warning);
                    break;
                }
        }
    }

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();

        // While the entity is undeployed or stunned, the stage is neither advanced nor reset.
        if (!Model.IsDeployed || Model.IsStunned) {
            return;
        }
        bool isOk = ConditionChecker.Evaluate(Model.OwnEntity);
        if (isOk) {
            if (!CurrentlyTracking)
            {
                StartTimer();
            }

            // At the last stage the watch keeps running but no longer advances, so the stage holds
            // until the conditions fail.
            if (!MaxValueReached) {
                IncreaseTimeWatch.UpdateTime();
            }
        }
        else if(CurrentlyTracking)
        {
            // Losing the conditions drops straight back to stage 0 and stops tracking.
            SetValue(0);
            StopTimer();
        }
    }

    /// <summary>
    /// Advances one stage and resets the watch, so the next stage needs another full IncreaseTime.
    /// </summary>
    private void IncreaseValueAndRestart() {
        CurrentSetValueIndex++;
        bool useMaxIndexOvershoot = SetValue(CurrentSetValueIndex);
        IncreaseTimeWatch.Reset();
    }

    /// <summary>
    /// Paired with StopTimer, so each start adds one expiry subscription and each stop removes it;
    /// the CurrentlyTracking check in UpdateBehaviour keeps this from being called twice.
    /// </summary>
    private void StartTimer() {
        IncreaseTimeWatch.OnTimeIsUp += IncreaseValueAndRestart;
        IncreaseTimeWatch.Start(IncreaseTime);
    }

    private void StopTimer() {
        IncreaseTimeWatch.Stop();
        IncreaseTimeWatch.OnTimeIsUp -= IncreaseValueAndRestart;
    }

    /// <summary>
    /// Sets the current value based on index
    /// </summary>
    /// <param name="index">Index to use</param>
    /// <returns>True if the max value index was reached, otherwise false</returns>
    private bool SetValue(int index) {
        // The index is stored even when it is out of range; with three stages, index 5 logs an
        // error, applies stage 2 and returns true.
        CurrentSetValueIndex = index;
        if (index < ValuePerStage.Count)
        {
            SetValueAction(index);
            return index == ValuePerStage.Count -1; //return if max value was reached or not
        }
        else {
            PrintBehaviourMessage("SetValue was called with index of '" + index + "', exceeding max index!", LogType.Error);
            SetValueAction(ValuePerStage.Count - 1);
            return true;
        }
    }

    /// <summary>
    /// Unsubscribes the expiry handler and the stun listener added in Setup.
    /// </summary>
    protected override void OnDestroyBehaviour()
    {
        StopTimer();
        Model.OnUnitStunned -= HandleUnitStunned;
    }
}
