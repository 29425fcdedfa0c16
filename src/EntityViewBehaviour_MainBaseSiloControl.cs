/*
 * Opens a silo on the owning player's main base during setup and closes it TimeSiloOpened seconds
 * later through a coroutine. Both steps are sent as generic events on the main base model. Each
 * event name is built from the action and the silo side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Warzone.Systems;

public class EntityViewBehaviour_MainBaseSiloControl : EntityBehaviourBase<EntityView>
{
	public override string BehaviourId
	{
		get
		{
			return "MainBaseSiloControl";
		}
	}

	public ControlledSilo ControlledSilo;
	public float TimeSiloOpened = 0.5f;
	private Player ControlledPlayer;

	protected override void Setup(EntityModel model, EntityView behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		// Resolved once at setup. If the player or its main base is null, both the open and close
		// steps are skipped without any message.
		ControlledPlayer = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
		OpenSilo();
		StartCoroutine(Co_WaitBeforeClosingSilo());
	}

	private IEnumerator Co_WaitBeforeClosingSilo()
	{
		yield return new WaitForSeconds(TimeSiloOpened);
		CloseSilo();
	}

	private void OpenSilo()
	{
		SetSiloState(true);
	}

	private void CloseSilo()
	{
		SetSiloState(false);
	}

	private void SetSiloState(bool newState)
	{
		if(ControlledPlayer==null) { return; }
		if(ControlledPlayer.MainBase==null) { return; }
		
		// Opening the left silo fires "OpenSiloLeft", for example, and closing the right one fires
		// "CloseSiloRight".
		var animationName = newState? "Open":"Close";
		switch (ControlledSilo) {
			case ControlledSilo.Left:
				animationName += "SiloLeft";
				break;
			case ControlledSilo.Right:
				animationName += "SiloRight";
				break;
			default:
				// Any other ControlledSilo value fires no event at all.
				return;
		}

		ControlledPlayer.MainBase.Model.FireGenericEvent(animationName,null);
	}
}
