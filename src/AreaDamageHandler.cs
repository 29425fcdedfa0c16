/*
 * Deals a weapon effect to the entities inside a circle around a hit location, then spawns pooled
 * visual effects scaled to that circle. DealDamage passes the hit location to
 * DamageEntitiesAtPosInRange. That method gathers entities through PhysicsHelper and filters them
 * with the base target rules plus an area target-type rule. It then reports the per-entity damage,
 * applies the effect and plays the hit effect and an area indicator. The radius and target types
 * come from the weapon effect stored by Setup or SetWeaponEffect, so one of those must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using Warzone.Helper;

public class AreaDamageHandler : DamageHandlerBase
{
    /// <summary>
    /// Optional indicator prefab; when it is null, PlayEffectsAtPos falls back to a prefab loaded
    /// from Resources.
    /// </summary>
    public GameObject AreaDmgIndicator;

    public override void DealDamage(DealDamageConfig config)
    {
        DamageAllEnemyEntitiesAtLocation(config.LocationHit);
    }

    public void DamageAllEnemyEntitiesAtLocation(Vector3 location)
    {
        // Enemy filtering comes from the isEnemy condition that GetCondChecker registers.
        DamageEntitiesAtPosInRange(location, UsedWeaponEffect, true);
    }

    private void DamageEntitiesAtPosInRange(Vector3 pos, WeaponEffectDefinition dmgDef, bool onlyEnemyEntities)
    {
        // A zero or negative radius stops the call after logging, so no damage is dealt and no
        // visuals play.
        if (dmgDef.AreaEffectRadius <= 0.0f)
        {
            Debug.LogError("AreaDamageHandler: dmgDef needs to define an area damage radius!");
            return;
        }
        var hitEntities = FindEntitiesInRange(pos, dmgDef.AreaEffectRadius, onlyEnemyEntities);
        // The report is sent before damage is applied, so the health it caps against is the value
        // before this hit.
        SendDamageDealtToEntitiesEvent(dmgDef, hitEntities);
        DealDamageToEntitiesInList(hitEntities, dmgDef);

        // Visuals are skipped only for a zero effect value; a nonzero effect still plays them even
        // when no entity was inside the radius.
        if (dmgDef.EffectValue == 0)
        {
            return;
        }
        PlayEffectsAtPos(pos, dmgDef.AreaEffectRadius);
    }

    private List<Entity> FindEntitiesInRange(Vector3 posInWorldSpace, float radius, bool onlyEnemyEntities = false)
    {
        var finalCondChecker = GetCondChecker();
        var entitiesFound = PhysicsHelper.GetEntitiesForPlayerInCircularArea(posInWorldSpace, radius);
        var resultingEntities = new List<Entity>();
        foreach (var entity in entitiesFound)
        {
            // Each candidate is checked against the shooter stored in DamageOrigin, so Setup must
            // have supplied a source entity.
            if (finalCondChecker.Evaluate(entity, DamageOrigin.Entity))
            {
                resultingEntities.Add(entity);
            }
        }
        return resultingEntities;
    }

    private void PlayEffectsAtPos(Vector3 pos, float radius)
    {
        if (HitEffect != null)
        {
            CreateAndPlayEffect(HitEffect, pos, radius);
        }

        // The hit effect and the area indicator are independent, so both can play for one hit.
        if (AreaDmgIndicator != null)
        {
            CreateAndPlayEffect(AreaDmgIndicator, pos, radius);
        }
        else
        {
            var defaultAreaDmgEffectPrefab = Resources.Load("Effects/AreaDamageIndicator") as GameObject;
            if (defaultAreaDmgEffectPrefab != null)
            {
                CreateAndPlayEffect(defaultAreaDmgEffectPrefab, pos, radius);
            }
            else
            {
                Debug.LogError("AreaDamageHandler: Unable to load default area damage indicator");
            }
        }
    }

    private void CreateAndPlayEffect(GameObject effect, Vector3 pos, float radius)
    {
        // pos is a value copy, so setting z to zero here leaves the caller's vector unchanged.
        pos.z = 0;
        var poolable = effect.GetComponentWithInterface<IPoolable>();
        if (poolable == null)
        {
            Debug.LogError("AreaDamageHandler: There was an error when getting a poolable element: " + effect.name);
        }

        var poolableInstance = AssetProvider.Instance.GetAsset(poolable);
        var effectInstance = poolableInstance.GetRootObject();
        effectInstance.transform.position = pos;
        // The scale equals the radius on every axis, e.g. radius 3 gives a scale of (3, 3, 3).
        effectInstance.transform.localScale = new Vector3(radius, radius, radius);
    }

    protected override ConditionChecker<Entity, Entity> GetCondChecker()
    {
        var finalCondChecker = base.GetCondChecker();
        finalCondChecker.AddCondition("isAreaEffectTargetType", (otherEntity, shootingEntity) =>
        {
            // HasFlag passes an entity only when every bit of its unit type is set in
            // AreaOfEffectTargetTypes. The value is read from UsedWeaponEffect each time the
            // condition is evaluated.
            return UsedWeaponEffect.AreaOfEffectTargetTypes.HasFlag(otherEntity.Model.EntityConfig.UnitType);
        });
        return finalCondChecker;
    }
}
