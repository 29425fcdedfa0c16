/*
 * Damages the qualifying entities along a line, as set by the config's penetrating-line settings.
 * DealDamage unpacks the line settings, and PhysicsHelper supplies the entities along the ray. The
 * base target rules plus a unit-type rule filter them, then the hit is reported and the effect
 * applied.
 */
using System.Collections.Generic;
using UnityEngine;

public class PenetratingLineDamageDealer : DamageHandlerBase
{
    public override void DealDamage(DealDamageConfig config)
    {
        // PenetraingLineConfig is read without a null check, so the config must come from
        // GetConfigForPenetratingLine.
        var lineConfig = config.PenetraingLineConfig;
        var start = lineConfig.Start;
        var dir = lineConfig.Direction;
        var angle = lineConfig.Angle;
        var width = lineConfig.Width;
        var length = lineConfig.Length;
        DamageAllEntitiesAlongLine(start, dir, angle, width, length);
    }

    public void DamageAllEntitiesAlongLine(Vector3 start, Vector2 direction, float angle, float width, float length)
    {
        var finalCondChecker = GetCondChecker();
        var entitiesFound = PhysicsHelper.GetEntitiesForPlayerAlongRay(start, direction, angle, width, length);
        var resultingEntities = new List<Entity>();
        foreach (var entity in entitiesFound)
        {
            if (finalCondChecker.Evaluate(entity, DamageOrigin.Entity))
            {
                resultingEntities.Add(entity);
            }
        }
        // Reporting before applying means the reported damage is capped by health before this hit.
        SendDamageDealtToEntitiesEvent(UsedWeaponEffect, resultingEntities);
        DealDamageToEntitiesInList(resultingEntities, UsedWeaponEffect);
    }

    protected override ConditionChecker<Entity, Entity> GetCondChecker()
    {
        var finalCondChecker = base.GetCondChecker();
        finalCondChecker.AddCondition("isTargetUnitType", (otherEntity, shootingEntity) =>
        {
            // The allowed types come from the shooter's primary weapon config, not from the weapon
            // effect as in the area handler.
            var allowedTypes = shootingEntity.Model.EntityConfig.WeaponConfigs[WeaponType.Primary].AttackTargetTypes;
            return allowedTypes.HasFlag(otherEntity.Model.EntityConfig.UnitType);
        });
        return finalCondChecker;
    }
}
