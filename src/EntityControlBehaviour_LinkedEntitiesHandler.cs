/*
 * Keeps this entity on the same side as a group of dependent entities. On deploy it subscribes to
 * the side-switch event of every entity in PlayerSideDependentEntities. With the ChangeSides
 * action, each switch recomputes the shared side, and this entity switches when that side differs
 * from its own. OnDestroyBehaviour unsubscribes from the same list.
 */
using UnityEngine;

public class EntityControlBehaviour_LinkedEntitiesHandler : EntityBehaviourBase<EntityController>
{
    public LinkedEntitiesActions LinkedEntitiesAction;

    public override string BehaviourId
    {
        get
        {
            return "LinkedEntitiesHandler";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        
    }

    /// <summary>
    /// The list is read once at deploy time; entities added to it later are not subscribed here.
    /// </summary>
    protected override void HandleEntityDeployed()
    {
        foreach(Entity ent in Model.PlayerSideDependentEntities)
        {
            ent.Model.OnSwitchPlayerSide += HandleEntityDependentOnSwitchedPlayerSide;
        }
    }

    private void HandleEntityDependentOnSwitchedPlayerSide(Entity ignoredEntity, PlayerSlot ignoredOldSlot, PlayerSlot ignoredNewSlot)
    {
        // For any other action the event is still received but ignored.
        if(LinkedEntitiesAction != LinkedEntitiesActions.ChangeSides)
        {
            return;
        }

        PlayerSlot slotToSet = GetSharedPlayerSide();
        if(slotToSet != Model.PlayerSlotBelongingTo)
        {
            Model.SwitchPlayer(slotToSet);
        }
    }

    /// <summary>
    /// Returns the slot all dependents agree on, otherwise Neutral. After the first mismatch the
    /// result can only stay Neutral, so two entities on one side and one on another give Neutral.
    /// An empty list also gives Neutral.
    /// </summary>
    private PlayerSlot GetSharedPlayerSide()
    {
        PlayerSlot playerSlot = PlayerSlot.Neutral;
        for(int i = 0; i < Model.PlayerSideDependentEntities.Count; i++)
        {
            if(i == 0)
            {
                playerSlot = Model.PlayerSideDependentEntities[i].Model.PlayerSlotBelongingTo;
            }
            else if(Model.PlayerSideDependentEntities[i].Model.PlayerSlotBelongingTo != playerSlot)
            {
                playerSlot = PlayerSlot.Neutral;
            }
        }

        return playerSlot;
    }

    protected override void OnDestroyBehaviour()
    {
        foreach (Entity ent in Model.PlayerSideDependentEntities)
        {
            ent.Model.OnSwitchPlayerSide -= HandleEntityDependentOnSwitchedPlayerSide;
        }
    }
}
