/*
 * Passes the owning player's number to each drop pod animator as the "player" integer, and hides
 * the range indicator when the model fires the generic "AllDropPodsDropped" event; other event ids
 * are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityViewBehaviour_DropPodView : EntityBehaviourBase<EntityView> {

	#region Properties
	
    public override string BehaviourId
    {
        get { return "DropPodView"; }
    }
    public List<Animator> DropPodMainAnimtors;
    public GameObject RangeIndicator;
	#endregion

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        foreach (var mainAnimator in DropPodMainAnimtors)
        {
            mainAnimator.SetInteger("player", Player.GetPlayerIntForSlot(Model.PlayerSlotBelongingTo));
        }

        Model.OnGenericEvent += HandleGenericEventFired;
    }

    private void HandleGenericEventFired(string eventId, object ignoredValue)
    {
        // Event ids are compared as exact, case-sensitive strings.
        if (eventId == "AllDropPodsDropped")
        {
            RangeIndicator.SetActive(false);
        }
    }


}
