/*
 * Applies configured stat mods to friendly entities inside a trigger area around this entity.
 * Setup activates one of two indicator objects depending on whether the owner is the local
 * player's faction, and gives the collider relay a condition checker for same-side, non-self
 * ground or air units. The relay's add and remove events then, for each StatModTargetIndexMapping,
 * add or remove the indexed stat mod on the entity's model or on each of its attack handlers.
 * EntitiesInAuraRange records the entities that currently hold the mods, so teardown can take them
 * back off.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 
/// Aura Behaviour logic.
/// The aura behaviour is the main behaviour logic for buffing/debufing effects that need to be applied to the surrounding area.
/// Which can then effect surrounding friendly (or enemies) in the area.
/// 
/// The concept next to StatModEffect's might be used to simplify things up a bit, but for now we'll keep it as it is.
/// Since BuffAreas or Auras are more specialized character that won't be added randomly by a simple assignment
/// 
/// 
/// </summary>
public class EntityControlBehaviour_Aura : EntityBehaviourBase<EntityController>
{
    /// <summary>
    /// Each entry pairs an index into EntityConfig.StatModEffects with whether that mod goes on the
    /// model or on the attack handlers.
    /// </summary>
    public List<StatModTargetIndexMapping> StatModTargetInfos;

    /// <summary>
    /// Index 0 is shown for the local player's faction and index 1 for any other, so at least two
    /// entries are needed.
    /// </summary>
    public List<GameObject> AuraIndicators;

    public override string BehaviourId
    {
        get
        {
            return EntityControlBehaviourIDs.AURA;
        }
    }

    public Triggerable2DColliderRelay ColliderRelay;

    public List<Entity> EntitiesInAuraRange;

    public ConditionChecker<Entity, Entity> TrackUnitConditionChecker;

    protected override void Setup(EntityModel model, EntityController controller)
    {
        base.Setup(model, controller);

        EntitiesInAuraRange = new List<Entity>();

        int auraIndicatorIndex = GetAuroIndexForPlayer(Model.PlayerSlotBelongingTo);
        AuraIndicators[auraIndicatorIndex].SetActive(true);

        TrackUnitConditionChecker = new ConditionChecker<Entity, Entity>();

        TrackUnitConditionChecker.Setup();
        // The three named conditions check the same side, that the entity is not this one, and a
        // Ground or Air unit type.
        TrackUnitConditionChecker.AddCondition("isFriend", (otherEntity, ownEntity) => { return otherEntity.Model.PlayerSlotBelongingTo == ownEntity.Model.PlayerSlotBelongingTo; });
        TrackUnitConditionChecker.AddCondition("isNotSelf", (otherEntity, ownEntity) => { return !ownEntity.Model.EntityIsSelf(otherEntity); });
        //Tracked units shall only be Air or Ground units
        TrackUnitConditionChecker.AddCondition("isTargetUnitType", (otherEntity, ownEntity) => { return otherEntity.Model.EntityConfig.UnitType.HasFlag(UnitType.Ground)
                                                                                                     || otherEntity.Model.EntityConfig.UnitType.HasFlag(UnitType.Air);
                                                                                              });

        ColliderRelay.OnEntityAddedToTrackList += HandleColliderEntered;
        ColliderRelay.OnEntityRemovedFromTrackList += HandleColliderLeft;

        // The relay is given this test, which evaluates the candidate against this behaviour's own
        // entity.
        ColliderRelay.EntityTrackingTestDelegate = TrackTestDelegate;
    }

    private bool TrackTestDelegate(Entity entity)
    {
        return TrackUnitConditionChecker.Evaluate(entity, Model.OwnEntity);
    }

    private int GetAuroIndexForPlayer(PlayerSlot slot)
    {
        // A slot equal to the local player's faction gives 0; every other slot, including neutral,
        // gives 1.
        if (slot == GameManager.Instance.LocalPlayerFaction) { return 0; }
        return 1;
    }

    private void HandleColliderEntered(Entity entity)
    {
        // Entities on another side are ignored here too, so mods only ever reach friendly
        // entities.
        if(entity.Model.PlayerSlotBelongingTo != Model.PlayerSlotBelongingTo) { return; }

        // Mods are applied before the entity is recorded, and removed before it is dropped from
        // the list.
        UpdateStatModTargets(entity, SatModModifyType.Add);
        EntitiesInAuraRange.Add(entity);
    }

    private void HandleColliderLeft(Entity entity)
    {
        if (entity.Model.PlayerSlotBelongingTo != Model.PlayerSlotBelongingTo) { return; }

        UpdateStatModTargets(entity, SatModModifyType.Remove);
        EntitiesInAuraRange.Remove(entity);
    }

    /// <summary>
    /// Only Add and Remove change anything; any other type leaves the target untouched.
    /// </summary>
    private void UpdateStatModTargets(Entity entity, SatModModifyType type)
    {
        foreach (StatModTargetIndexMapping targetInfo in StatModTargetInfos)
        {
            switch(targetInfo.StatModTarget)
            {
                case StatModTargetType.AttackHandlers:
                    foreach (AttackHandler attackHandler in entity.Model.AttackHandlers)
                    {
                        if (type == SatModModifyType.Add)
                        {
                            // Attack handler mods are added without an origin, while model mods
                            // carry this behaviour's origin.
                            attackHandler.AddStatMod(Model.EntityConfig.StatModEffects[targetInfo.StatModIndex]);
                        }
                        else if (type == SatModModifyType.Remove)
                        {
                            attackHandler.RemoveStatMod(Model.EntityConfig.StatModEffects[targetInfo.StatModIndex]);
                        }
                    }
                    break;

                case StatModTargetType.Model:
                    if (type == SatModModifyType.Add)
                    {
                        entity.Model.AddStatMod(Model.EntityConfig.StatModEffects[targetInfo.StatModIndex], OriginDefinition.GetStandardBehaviourOrigin(BehaviourId, Model.OwnEntity));
                    }
                    else if (type == SatModModifyType.Remove)
                    {
                        entity.Model.RemoveStatMod(Model.EntityConfig.StatModEffects[targetInfo.StatModIndex]);
                    }
                    break;
            }
        }
    }

    protected override void OnDestroyBehaviour()
    {
        // Teardown removes the stat mods from each target type they were added to.
        foreach (StatModTargetIndexMapping targetInfo in StatModTargetInfos)
        {
            // Every recorded entity has each mapping's mod removed from the same target type it
            // was added to.
            foreach (Entity entity in EntitiesInAuraRange)
            {
                if (targetInfo.StatModTarget == StatModTargetType.Model)
                {
                    entity.Model.RemoveStatMod(Model.EntityConfig.StatModEffects[targetInfo.StatModIndex]);
                }
                else if (targetInfo.StatModTarget == StatModTargetType.AttackHandlers)
                {
                    foreach (AttackHandler attackHandler in entity.Model.AttackHandlers)
                    {
                        attackHandler.RemoveStatMod(Model.EntityConfig.StatModEffects[targetInfo.StatModIndex]);
                    }
                }
            }
        }

        // The relay events are unsubscribed after the mods are removed.
        ColliderRelay.OnEntityAddedToTrackList -= HandleColliderEntered;
        ColliderRelay.OnEntityRemovedFromTrackList -= HandleColliderLeft;
    }
    
}
