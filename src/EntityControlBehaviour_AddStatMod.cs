/*
 * Applies each stat mod in the entity config either to the owning player or to the entity itself,
 * and removes them when the entity is destroyed. Setup looks up the player for the entity's slot,
 * leaving it null for the neutral slot or when no level exists, and hooks the destruction and
 * side-switch events. AddType decides the timing: mods are added on deployment, or re-applied on a
 * side switch after being removed from the previous player. Energy-over-time mods on a player also
 * subscribe to that player's energy gains, so gains credited to this behaviour on this entity
 * spawn an energy element in the in-game UI.
 */
using System;
using UnityEngine;

public class EntityControlBehaviour_AddStatMod : EntityBehaviourBase<EntityController>
{
    public AddType AddType;

    private Player TargetPlayer;

    public override string BehaviourId
    {
        get
        {
            return EntityControlBehaviourIDs.ADD_STAT_MOD;
        }
    }

    protected override void Setup(EntityModel model, EntityController controller)
    {
        base.Setup(model, controller);
        // Cleared before the lookup, so a neutral entity keeps no player and player-targeted
        // removal is skipped for it.
        TargetPlayer = null;

        if(Level.Instance != null && Model.PlayerSlotBelongingTo != PlayerSlot.Neutral)
        { 
            TargetPlayer = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
        }

        model.OnDestroyed += RemoveStatMod;
        model.OnSwitchPlayerSide += HandlePlayerSideSwitched;
    }

    private void HandlePlayerSideSwitched(Entity ignoredEntity, PlayerSlot oldSlot, PlayerSlot newSlot)
    {
        // Side switches are ignored unless AddType is OnPlayerChange.
        if(AddType == AddType.OnPlayerChange)
        {
            RemoveStatMod();
            // The player is looked up again from the model's slot, which by now holds the new
            // side.
            TargetPlayer = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
            AddStatMod();
        }
    }

    private void AddStatMod()
    {
        // Every stat mod in StatModEffects is handled here.
        foreach(StatModDefinition statMod in Model.EntityConfig.StatModEffects)
        { 
            // The origin names this behaviour and this entity, and HandlePlayerGainedEnergy uses
            // it to recognise energy gains caused by these mods.
            OriginDefinition origin = OriginDefinition.GetStandardBehaviourOrigin(BehaviourId, Model.OwnEntity);

            switch(statMod.InfluenceTarget)
            {
                case InfluenceTarget.Player:
                    TargetPlayer.AddStatMod(statMod, origin);

                    if(statMod.StatName == StatModNames.ENERGY_OVER_TIME)
                    {
                        TargetPlayer.OnGainedEnergyFromStatMod += HandlePlayerGainedEnergy;
                    }
                    break;

                case InfluenceTarget.Self:
                    Model.AddStatMod(statMod, origin);
                    break;
            }
        }
    }

    private void HandlePlayerGainedEnergy(OriginDefinition origin)
    {
        // The player raises this event for every energy gain from its stat mods, so only gains
        // whose origin is this behaviour on this entity create a UI element.
        if(   origin.Type          == OriginType.Behaviour 
           && origin.BehaviourId   == BehaviourId
           && origin.OriginBehaviourEntity == Model.OwnEntity
           )
        {
            IngameUI.Instance.CreateEnergyElement(Model.OwnEntity.transform.position.ToVector2(), Model.PlayerSlotBelongingTo, 1);
        }
    }

    private void RemoveStatMod(Entity ignoredEntity)
    {
        RemoveStatMod();
    }

    private void RemoveStatMod()
    {
        foreach(StatModDefinition statMod in Model.EntityConfig.StatModEffects)
        {
            switch(statMod.InfluenceTarget)
            {
                case InfluenceTarget.Player:
                    // A player-targeted mod is skipped when no player was resolved in Setup.
                    if(TargetPlayer != null)
                    {
                        TargetPlayer.RemoveStatMod(statMod);
                    }
                    // Like adding, removal handles every entry, which keeps it matched
                    // with AddStatMod.
                    break;

                case InfluenceTarget.Self:
                    Model.RemoveStatMod(statMod);
                    break;
            }
        }
    }

    protected override void HandleEntityDeployed()
    {
        // Adding at deployment happens only for OnDeployment; OnPlayerChange adds mods only from
        // HandlePlayerSideSwitched.
        if(AddType == AddType.OnDeployment)
        {
            AddStatMod();
        }
    }

    protected override void OnDestroyBehaviour()
    {
        Model.OnDestroyed -= RemoveStatMod;
        Model.OnSwitchPlayerSide -= HandlePlayerSideSwitched;

        if(TargetPlayer != null)
        {
            // The energy handler is removed only from the player currently held; a player replaced
            // during a side switch is not reached here.
            TargetPlayer.OnGainedEnergyFromStatMod -= HandlePlayerGainedEnergy;
        }
    }
}
