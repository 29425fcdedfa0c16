/*
 * Asks the in-game UI to create an HP bar for the entity, either on its first damage or when it is
 * dropped, depending on ShowType. It also refreshes the bar colour when the entity switches player
 * side. The damage handler unsubscribes itself on its first call, so only the first hit counts,
 * and HPBarCreated prevents a second bar from being requested.
 */
using UnityEngine;
using Warzone.Systems;

public class EntityViewBehaviour_HPBarView : EntityBehaviourBase<EntityView>
{
	public HPBarShowType ShowType;
	public HPBarDestroyType DestroyType;
	public bool ShowHPText;
	private bool HPBarCreated;

	public override string BehaviourId {
		get {
			return "HPBar";
		}
	}

	protected override void Setup(EntityModel model, EntityView behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		Model.OnEntityDamaged += HandleEntityWasDamaged;
		Model.OnSwitchPlayerSide += HandleSwitchPlayerSide;
	}

	private void HandleSwitchPlayerSide(Entity ignoredEntity, PlayerSlot ignoredOldSlot, PlayerSlot ignoredNewSlot)
	{
		IngameUI.Instance.UpdateHPBarColorForEntity(Model.OwnEntity);
	}

	private void HandleEntityWasDamaged(Entity ignoredEntity, float ignoredDmgAmount, bool isSelfDamage)
	{
		// Unsubscribing here means later hits never reach this handler, even when ShowType is not
		// OnDamage.
		Model.OnEntityDamaged -= HandleEntityWasDamaged;
		if(ShowType==HPBarShowType.OnDamage)
		{
			CreateHealthBarForEntity();
		}
	}

	protected override void HandleEntityDropped()
	{
		if(!IsEnabled)
		{
			return;
		}

		if(ShowType==HPBarShowType.AfterDrop)
		{
			CreateHealthBarForEntity();
		}
	}

    private void CreateHealthBarForEntity()
    {
        // Once a bar is requested, damage no longer needs watching, whichever path led here.
        Model.OnEntityDamaged -= HandleEntityWasDamaged;
		if(!IsEnabled) {return;}
        // If the UI instance is missing, HPBarCreated stays false, so a later call can still
        // create the bar.
        if(IngameUI.Instance!=null && !HPBarCreated) {
            IngameUI.Instance.CreateHealthBarForEntity(Model.OwnEntity, DestroyType, true, ShowHPText);
            HPBarCreated = true;
        }
    }

    protected override void HandleUnitDesroyed(Entity obj)
    {
		Model.OnEntityDamaged -= HandleEntityWasDamaged;

    }

	protected override void OnDestroyBehaviour()
	{
		Model.OnEntityDamaged -= HandleEntityWasDamaged;
		Model.OnSwitchPlayerSide -= HandleSwitchPlayerSide;
	}
}
