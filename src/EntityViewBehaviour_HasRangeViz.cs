/*
 * Shows the primary weapon's range and minimum range as uniformly scaled indicator objects, gated
 * by the "ShowRangeVis" player preference. Setup shows or hides the indicators according to that
 * preference and, when it is on, scales them from the primary weapon config. Dropping the entity
 * hides them and disables the behaviour.
 */
using UnityEngine;
using Warzone.Systems;

public class EntityViewBehaviour_HasRangeViz : EntityBehaviourBase<EntityView>
{
	private const string LOG_TAG = "EntityViewBehaviour_HasRangeViz";

	public GameObject RangeIndicator;
	public GameObject MinRangeIndicator;

	public override string BehaviourId {
		get {
			return "RangeIndicator";
		}
	}

	private bool ShowRangeViz
	{
		get
		{
			// Any stored value other than 1 turns the visualisation off, including a missing key,
			// which reads as 0.
			return PlayerPrefs.GetInt("ShowRangeVis")==1;
		}
	}

	protected override void Setup(EntityModel model, EntityView behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		SetRangeIndicatorVisibility(ShowRangeViz);
		if (ShowRangeViz) {
			ShowRangeIndicator();
		}
	}

	private void ShowRangeIndicator()
	{
		// Missing weapon configs, or a missing primary weapon, log an error and leave the
		// indicators unscaled. Setup has already made them visible by then.
		if(Model.EntityConfig.WeaponConfigs==null)
		{
			Debug.LogError("EntityViewBehaviour_HasRangeViz: Model for "+Model.OwnEntity.name+" has no AttackHandlers!");
			return;
		}
		if(!Model.EntityConfig.WeaponConfigs.ContainsKey(WeaponType.Primary))
		{
			Debug.LogError("EntityViewBehaviour_HasRangeViz: Model has no primary-weapon AttackHandler");
			return;
		}

		var range = Model.EntityConfig.WeaponConfigs[WeaponType.Primary].AttackRange;
		var minRange = Model.EntityConfig.WeaponConfigs[WeaponType.Primary].MinAttackRange;
		// Both indicators are scaled uniformly by their range. A range of 3, for example, gives a
		// local scale of (3,3,3).
		if (RangeIndicator != null) {RangeIndicator.transform.localScale = new Vector3(range.AsFloat(),range.AsFloat(),range.AsFloat());}
		if (MinRangeIndicator != null) {MinRangeIndicator.transform.localScale = new Vector3(minRange,minRange,minRange);}
		SetRangeIndicatorVisibility(true);
	}

	private void SetRangeIndicatorVisibility(bool newVisState)
	{
		if(RangeIndicator!=null)
		{
			RangeIndicator.SetActive(newVisState);
		}
		if(MinRangeIndicator!=null)
		{
			// The min-range object stays active; only the first Renderer found on it or its
			// children is toggled.
			MinRangeIndicator.GetComponentInChildren<Renderer>().enabled = newVisState;
		}
	}

	protected override void HandleEntityDropped()
	{
		// Hides the indicators before disabling the behaviour, so they do not remain visible after
		// the drop.
		SetRangeIndicatorVisibility(false);
		SetEnabled(false);
	}

	protected override void OnDestroyBehaviour()
	{
	}

    protected override void HandleEntityDeployed()
	{
	}
}
