/*
 * Holds one weapon's settings, with AttackRange, AttackSpeed, FirstStrikeAttackSpeed and
 * TurretRotationSpeed in TrueSync's fixed-point FP type. The static helpers filter candidate
 * targets. GetIsAllowedFilterTarget applies the id filter.
 * GetWeaponTargetEntitiesFromListForEntity applies the heal check and the side check from
 * EntityIsWeaponTargetOfEntity, but not the id filter.
 */
using System.Collections.Generic;
using UnityEngine;
using TrueSync;

public class WeaponConfig
{
    public WeaponType WeaponType;

    /// <summary>
    /// Only a positive MinAttackRange counts; zero or a negative value means no minimum.
    /// </summary>
    public bool HasMinRange
    {
        get { return MinAttackRange > 0.0f; }
    }

    public float MinAttackRange;
    public FP AttackRange;
    public FP AttackSpeed;
    public FP FirstStrikeAttackSpeed;
    public FP TurretRotationSpeed;
    public UnitType AttackTargetTypes;

    public WeaponEffectDefinition WeaponEffectDefinition;

    public float BurstFrequenz;
    public AttackType AttackType;

    public List<string> TargetFilter;
    public TargetFilterType TargetFilterType;

    public bool AttackWhenNeutral;
    
    public int BurstCount;
    public bool Resettable;

    public List<PlayerSlot> PlayerSideFilter;

    public float ArcSize;

    /// <summary>
    /// A null config or a null TargetFilter allows everything, as does any filter type other than
    /// AllowOnly and Exclude. With AllowOnly and the filter ["TestTank"], only entities with that
    /// id pass, and an empty AllowOnly list allows none.
    /// </summary>
    public static bool GetIsAllowedFilterTarget(WeaponConfig config, Entity entity)
    {
        bool targetAllowed = true;
        if (config != null && config.TargetFilter != null)
        {
            if (config.TargetFilterType == global::TargetFilterType.AllowOnly)
            {
                targetAllowed = config.TargetFilter.Contains(entity.EntityId);
            }
            else if (config.TargetFilterType == global::TargetFilterType.Exclude)
            {
                targetAllowed = !config.TargetFilter.Contains(entity.EntityId);
            }
        }

        return targetAllowed;
    }

    public static List<Entity> GetWeaponTargetEntitiesFromListForEntity(List<Entity> origList, Entity entity, WeaponConfig config)
    {
        List<Entity> targetEntities = new List<Entity>();
        // The side to target comes from the attacking entity's own config, not from the weapon
        // config passed in.
        WeaponTargetType targetType = entity.Model.EntityConfig.WeaponTargetType;

        origList.ForEach((Entity x) =>
        {
            // With a HealDamage weapon, only entities below max health pass, and a null config
            // skips this check. The side check applies in every case, and the input order is kept.
            var healFilter = false;
            if (config != null)
            {
                healFilter = config.WeaponEffectDefinition.WeaponEffectType == WeaponEffectType.HealDamage;
            }
            var isNotHealed = (x.Model.CurrentHealth < x.Model.MaxHealth);

            var isEntityWeaponTarget = EntityIsWeaponTargetOfEntity(entity.Model.OwnEntity, x, targetType);

            if (!healFilter || isNotHealed)
            {
                if (isEntityWeaponTarget)
                {
                    targetEntities.Add(x);
                }

            }
        });
        

        return targetEntities;
    }

    delegate bool IsTargetDelegate(Entity thisEntity, Entity otherEntity);

    /// <summary>
    /// Compares owning player slots; any target type other than EnemyUnits and OwnUnits is logged
    /// and matches nothing.
    /// </summary>
    public static bool
        EntityIsWeaponTargetOfEntity(Entity origEntity, Entity otherEntity, WeaponTargetType targetType)
    {
        switch (targetType)
        {
            case WeaponTargetType.EnemyUnits:
                return otherEntity.Model.PlayerSlotBelongingTo != origEntity.Model.PlayerSlotBelongingTo;
            case WeaponTargetType.OwnUnits:
                return otherEntity.Model.PlayerSlotBelongingTo == origEntity.Model.PlayerSlotBelongingTo;
            default:
                Debug.LogError("AttackHandler: Unhandled WeaponTargetType: " + targetType);
                return false;
        }
    }
}
