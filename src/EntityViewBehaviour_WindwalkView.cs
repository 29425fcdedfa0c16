/*
 * Swaps an entity's materials when its "InWindwalk" generic-data value changes. Setup subscribes
 * to value-change notifications, the handler ignores every other key, then reads the new bool and
 * applies either the local-player or the enemy windwalk material. When the value turns false, the
 * normal player-slot material and the shadow are restored.
 */
using UnityEngine;
using TrueSync;
using Warzone.Helper;

public class EntityViewBehaviour_WindwalkView : EntityBehaviourBase<EntityView>
{
	public override string BehaviourId { 
		get {
			return "WindwalkView";
		}
	}

	protected override void Setup(EntityModel model, EntityView behaviourHandler)
	{
		base.Setup(model, behaviourHandler);

		Model.GenericData.OnValueChanged += UpdateWindwalkVisOnValChange;
	}

	private void UpdateWindwalkVisOnValChange(string valName)
	{
		if (valName != "InWindwalk")
		{
			// Not of interest for us, return
			return;
		} 

		var newInWindwalkState = Model.GenericData.GetBool("InWindwalk");
		UpdateWindwalkVisForState(newInWindwalkState);
	}

	private void UpdateWindwalkVisForState(bool newState)
    {
        if (newState)
        {
            if (Model.PlayerSlotBelongingTo == GameManager.Instance.LocalPlayerFaction)
            {
                Model.SetupMaterialForTargetSlot(MaterialTarget.WindwalkPlayer);
            }
            else
            {
                Model.SetupMaterialForTargetSlot(MaterialTarget.WindwalkEnemy);
				// Only enemy windwalkers lose their shadow, and it is switched back on when
				// windwalk ends.
				Model.Shadow.SetActive(false);  // Need to disable owner shadow renderer here, too!
            }
        }
        else
        {
            Model.SetupMaterialForCurrentPlayerSlot();
			Model.Shadow.SetActive(true);
        }
    }
}
