/*
 * When the entity is dropped, asks the in-game UI to create a hangar element for it.
 */
using UnityEngine;
using Warzone.Systems;

public class EntityViewBehaviour_HangarView : EntityBehaviourBase<EntityView>
{
	public override string BehaviourId
	{
		get
		{
			return "HangarView";
		}
	}

	protected override void HandleEntityDropped()
	{
        IngameUI.Instance.CreateHangarUIElement(Model.OwnEntity);
	}
}
