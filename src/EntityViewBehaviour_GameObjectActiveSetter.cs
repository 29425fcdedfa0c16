/*
 * Switches configured GameObjects on or off depending on whether the entity is a ghost, a real
 * entity, or attacking or dashing. Setup evaluates every config once, then subscribes to
 * action-state changes and re-evaluates all configs on each change. The subscription is removed
 * when the behaviour is destroyed. A config either makes its object follow the condition both
 * ways, or applies StateToSet only while the condition holds.
 */
using UnityEngine;
using System.Collections.Generic;
using Warzone.Systems;

public class EntityViewBehaviour_GameObjectActiveSetter : EntityBehaviourBase<EntityView>
{
	public List<ActivationConfig> ActivationConfigs;

	public override string BehaviourId {
		get {
			return "GameObjectActiveSetter";
		}
	}

	protected override void Setup(EntityModel model, EntityView behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		foreach (var config in ActivationConfigs) {
			EvaluateConfig(config);
		}
		Model.OnCurrentActionStateChanged += HandleActionStateChanged;
	}

	protected override void OnDestroyBehaviour()
	{
		Model.OnCurrentActionStateChanged -= HandleActionStateChanged;
	}

	private void HandleActionStateChanged(EntityActionState newState)
	{
		foreach (var config in ActivationConfigs) {
			EvaluateConfig(config);
		}
	}

	private void EvaluateConfig(ActivationConfig config)
	{
		var isMet = CheckConditionMet(config.Type);
		if (config.AlwaysSetToEvaluatedState) {
			// When the condition is not met the opposite of StateToSet is applied. With StateToSet
			// false, for example, the object is deactivated while the condition holds and
			// activated otherwise.
			var objActiveState = isMet==false? !config.StateToSet : config.StateToSet;
			config.ObjectToSet.SetActive(objActiveState);
		}
		else if(isMet) {
			config.ObjectToSet.SetActive(config.StateToSet);
		}
	}

	private bool CheckConditionMet(ActivationStateType type)
	{
		switch (type) {
			case ActivationStateType.None:
				// None always counts as met, so the config applies StateToSet unconditionally.
				return true;
			case ActivationStateType.AsGhost:
				return Model.IsGhost;
			case ActivationStateType.AsRealEntity:
				return !Model.IsGhost;
			case ActivationStateType.WhenAttacking:
				return Model.CurrentActionState == EntityActionState.Attacking || Model.CurrentActionState == EntityActionState.Dashing;
			default:
				// An unknown type logs a warning and counts as not met.
				PrintBehaviourMessage(string.Format("Undefined ActivationStateType: {0}", type.ToString()), LogType.Warning);
				return false;
		}
	}


	public enum ActivationStateType {
		None,
		AsGhost,
		AsRealEntity,
		WhenAttacking
	}

	[System.Serializable]
	public class ActivationConfig
	{
		public ActivationStateType Type;
		/// <summary>
		/// Defaults to true, so a new config mirrors its condition in both directions.
		/// </summary>
		public bool AlwaysSetToEvaluatedState = true;
		public bool StateToSet;
		public GameObject ObjectToSet;
	}
}
