/*
 * Damages every entity inside an arc. The arc's origin, direction, angle, accuracy and length are
 * copied out of the config, and PhysicsHelper collects the entities in that arc. Each one is then
 * filtered through the base condition checker plus a unit-type condition. Survivors first get a
 * damage-dealt event and then the damage itself.
 */
using System.Collections.Generic;
using Deltation;
using UnityEngine;

/// <summary>
/// Helper class that provides functionality for dealing with different ways of dealing damage
/// </summary>
public class ArcDamageDealer : DamageHandlerBase
{
    public override void DealDamage(DealDamageConfig config)
    {
        Vector3 origin = config.ArcConfig.Origin;
        Vector2 dir = config.ArcConfig.Direction;
        float degrees = config.ArcConfig.Degrees;
        float accuracy = config.ArcConfig.Accuracy;
        float length = config.ArcConfig.Length;

        DamageAllEnemiesInArc(origin, dir, degrees, accuracy, length);
    }

    private void DamageAllEnemiesInArc(Vector3 origin, Vector2 direction, float degrees, float accuracy, float length)
    {
        ConditionChecker<Entity, Entity> checker = GetCondChecker();

        // PhysicsHelper takes length before accuracy, the reverse of this method's own parameter
        // order.
        List<Entity> hitEntitiesInArea = PhysicsHelper.GetEntitiesInArc(origin, direction, degrees, length, accuracy);

        List<Entity> hitEntitiesPassingConditions = new List<Entity>();

        foreach (Entity hitEntity in hitEntitiesInArea)
        {
            // The shooter used for each condition is DamageOrigin.Entity, passed as the second
            // argument.
            if (checker.Evaluate(hitEntity, DamageOrigin.Entity))
                hitEntitiesPassingConditions.Add(hitEntity);
        }

        // The event is sent before damage is applied, so listeners get the filtered list before
        // any damage is dealt.
        SendDamageDealtToEntitiesEvent(UsedWeaponEffect, hitEntitiesPassingConditions);

        DealDamageToEntitiesInList(hitEntitiesPassingConditions, UsedWeaponEffect);
    }

    protected override ConditionChecker<Entity, Entity> GetCondChecker()
    {
        ConditionChecker<Entity, Entity> checker = base.GetCondChecker();

        checker.AddCondition("isTargetUnitType", (otherEntity, shootingEntity) =>
        {
            UnitType types = UsedWeaponEffect.AreaOfEffectTargetTypes;

            // HasFlag is true when every bit of the target's unit type is set in
            // AreaOfEffectTargetTypes. If that mask holds two types, an entity of either type
            // passes, and a unit type of 0 always passes.
            return types.HasFlag(otherEntity.Model.EntityConfig.UnitType);
        });

        return checker;
    }
}
