/*
 * Holds the shared state and steps used by the damage handlers: the dealing player, the weapon
 * effect, the source entity and optional effect prefabs. Setup must be called before DealDamage,
 * because target filtering, damage application and hit reporting all read the stored origin and
 * weapon effect. GetCondChecker builds the common target rules that subclasses extend, and
 * DealDamageToEntity wraps the effect for each target. GetDamageHandlerForDamageDef picks the
 * concrete handler from the effect's deal type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class DamageHandlerBase : IDamageHandler
{
    protected DamageOriginInfo DamageOrigin;
    protected GameObject HitEffect;
    protected WeaponEffectDefinition UsedWeaponEffect;
    protected GameObject DamageIndicator;

    public PlayerSlot EnemyPlayerSlot {get; private set;}
    public PlayerSlot PlayerDealingDamage {get; private set;}

    public abstract void DealDamage(DealDamageConfig config);


    /// <summary>
    /// sourceEntity must not be null because its transform is read. The origin position is captured
    /// once, so later movement of the source does not update it.
    /// </summary>
    public void Setup(Entity sourceEntity, PlayerSlot playerDealingDmg, PlayerSlot enemyPlayer, WeaponEffectDefinition weaponEffect, GameObject hitEffect = null, GameObject dmgIndicator = null)
    {
        PlayerDealingDamage = playerDealingDmg;
        EnemyPlayerSlot = enemyPlayer;
        DamageOrigin = new DamageOriginInfo()
        {
            Entity = sourceEntity,
            OriginPos = (Vector2)sourceEntity.transform.position
        };
        HitEffect = hitEffect;
        UsedWeaponEffect = weaponEffect;
        DamageIndicator = dmgIndicator;
    }

    protected virtual ConditionChecker<Entity, Entity> GetCondChecker()
    {
        var finalCondChecker = new ConditionChecker<Entity, Entity>();
        finalCondChecker.Setup();
        // The three rules registered here compare a candidate with the shooter. A candidate must
        // belong to a different player slot, must not sit on a layer named in IGNORED_LAYERS, and
        // must not be a ghost.
        finalCondChecker.AddCondition("isEnemy", (otherEntity, shootingEntity) =>
        {
            return otherEntity.Model.PlayerSlotBelongingTo != shootingEntity.Model.PlayerSlotBelongingTo;
        });
        finalCondChecker.AddCondition("isNotOnIgnoredLayer", (otherEntity, shootingEntity) =>
        {
            return !EntityModel.IGNORED_LAYERS.Contains(LayerMask.LayerToName(otherEntity.gameObject.layer));
        });
        finalCondChecker.AddCondition("isNotGhost", (otherEntity, shootingEntity) =>
        {
            return !otherEntity.Model.IsGhost;
        });
        return finalCondChecker;
    }

    protected void DealDamageToEntitiesInList(List<Entity> entities, WeaponEffectDefinition dmgDef)
    {
        foreach (var entity in entities)
        {
            DealDamageToEntity(dmgDef, entity);
        }
    }

    protected void DealDamageToEntity(WeaponEffectDefinition dmgDef, Entity entity)
    {
        // A new WeaponEffect is built for each target, while all targets share the same definition
        // object.
        var effect = new WeaponEffect
        {
            SlotDealingEffect = PlayerDealingDamage,
            WeaponEffectDefinition = dmgDef
        };
        entity.Controller.ReceiveWeaponEffect(effect, DamageOrigin);
    }

    public void SetWeaponEffect(WeaponEffectDefinition usedWeaponEffect)
    {
        UsedWeaponEffect = usedWeaponEffect;
    }

    /// <summary>
    /// Each call returns a new handler that still needs Setup. An unknown deal type is logged and
    /// falls back to a direct handler rather than failing.
    /// </summary>
    public static IDamageHandler GetDamageHandlerForDamageDef(WeaponEffectDefinition damageDefinition)
    {
        switch (damageDefinition.EffectDealType)
        {
            case WeaponEffectDealType.Direct:
                return new DirectDamageHandler();

            case WeaponEffectDealType.Area:
                return new AreaDamageHandler();

            case WeaponEffectDealType.Penetrating:
                return new PenetratingLineDamageDealer();

            case WeaponEffectDealType.Arc:
                return new ArcDamageDealer();

            default:
                Debug.LogError("DamageHandlerBase: Unhandled damage deal type: " + damageDefinition.EffectDealType);
                return new DirectDamageHandler();
        }
    }

    protected void SendDamageDealtToEntitiesEvent(WeaponEffectDefinition dmgDef, List<Entity> hitEntities)
    {
        var dmg = dmgDef.EffectValue;
        var damagePerEntity = new List<float>();
        foreach (var entity in hitEntities)
        {
            // Reported damage is capped at the target's current health, e.g. a target with 30
            // health hit for 50 reports 30.
            var dealtDamage = Mathf.Min(entity.Model.CurrentHealth.AsFloat(), dmg);
            damagePerEntity.Add(dealtDamage);
        }
        // An empty hit list still fires the event, with an empty list of amounts.
        DamageOrigin.Entity.Model.FireOnMultipleEntitiesHit(damagePerEntity);
    }
}
