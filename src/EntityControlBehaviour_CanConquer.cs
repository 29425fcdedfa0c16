/*
 * Tracks which conquerable entity this unit is standing in. The body's trigger relay reports
 * colliders, and those with a ConquerableWaitArea set Model.EntityToConquer and subscribe to that
 * entity's side switches. Leaving clears the link only when it is the same entity, and the link is
 * also dropped once the conquered entity switches to this unit's slot.
 */
using UnityEngine;

public class EntityControlBehaviour_CanConquer : EntityBehaviourBase<EntityController>
{
    public override string BehaviourId { get { return "CanConquer"; } }

    Triggerable2DColliderRelay BodyColliderRelay;

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        // Requires a Triggerable2DColliderRelay on the entity's own GameObject.
        BodyColliderRelay = Model.OwnEntity.GetComponent<Triggerable2DColliderRelay>();

        BodyColliderRelay.OnTrigger2DColliderEnter += HandleConquerableEntityEnters;
        BodyColliderRelay.OnTrigger2DColliderExit += HandleConquerableEntityLeaves;
    }

    private void HandleConquerableEntityEnters(Collider2D enteringCollider)
    {
        UpdateConquerableEntity(enteringCollider, true);
    }

    private void HandleConquerableEntityLeaves(Collider2D leavingCollider)
    {
        UpdateConquerableEntity(leavingCollider, false);
    }

    private void UpdateConquerableEntity(Collider2D colliderInQuestion, bool isEnter)
    {
        var conquerableUnit = FindTouchedConquerableEntitites(colliderInQuestion);

        if (conquerableUnit != null)
        {
            if (isEnter)
            {
                // The most recently entered area replaces the current target.
                Model.EntityToConquer = conquerableUnit;
                Model.EntityToConquer.Model.OnSwitchPlayerSide += HandleConqueredEntitySwitchesPlayerSide;
            } else if (Model.EntityToConquer == conquerableUnit)
            {
                Model.EntityToConquer.Model.OnSwitchPlayerSide -= HandleConqueredEntitySwitchesPlayerSide;
                Model.EntityToConquer = null;
            }
        }
    }

    private void HandleConqueredEntitySwitchesPlayerSide(Entity conqueredEntity, PlayerSlot ignoredOldSlot, PlayerSlot newSlot)
    {
        // A switch to any other slot keeps the link; only a switch to this unit's own slot ends
        // it.
        if (newSlot == Model.PlayerSlotBelongingTo)
        {
            conqueredEntity.Model.OnSwitchPlayerSide -= HandleConqueredEntitySwitchesPlayerSide;
            Model.EntityToConquer = null;
        }
    }

    private Entity FindTouchedConquerableEntitites(Collider2D collider)
    {
        // Colliders without a ConquerableWaitArea give null and are ignored.
        var areaInQuestion = collider.GetComponent<ConquerableWaitArea>();

        if (areaInQuestion != null)
            return areaInQuestion.ConeruableEntity;

        return null;
    }

    protected override void OnDestroyBehaviour()
    {
        // Drops the subscription so side switches after destruction no longer reach this handler.
        if (Model.EntityToConquer != null)
            Model.EntityToConquer.Model.OnSwitchPlayerSide -= HandleConqueredEntitySwitchesPlayerSide;
    }
}
