/*
 * Describes one unit, either as a live entity or as a config looked up by unit id and level, and
 * answers stat queries from whichever is present. Health, count and lifetime come from the live
 * entity when EntityRepresenting is set, and fall back to config values otherwise. Every weapon
 * stat goes through GetValueFromConfigDependingOnType. That method picks the spell config for
 * spells and the primary weapon config for everything else, and returns 0 when that config is
 * absent. Position and targeting queries read the live entity only.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitInformation
{
    public EntityConfig EntityConfig;
    public Entity EntityRepresenting;

    /// <summary>
    /// Entity ids that count as base buildings when checking what the primary weapon is attacking.
    /// </summary>
    public readonly List<string> BaseBuildingIds = new List<string>()
    {
        "ud_0_01",
        "ud_0_02",
        "ud_7_01"
    };

    public UnitInformation(Entity entity)
    {
        EntityRepresenting = entity;
        EntityConfig = entity.Model.EntityConfig;
    }

    public UnitInformation(string unitId, int level)
    {
        EntityRepresenting = null;
        // No live entity is attached, so count, health and lifetime report config values.
        EntityConfig = global::EntityConfig.GetConfigForUnitId(unitId, level, 0);
    }


    public string UniqueID
    {
        get
        {
            return EntityConfig.UniqueID;
        }
    }

    public int UnitLevel
    {
        get
        {
            return EntityConfig.Level;
        }
    }

    /// <summary>
    /// Splits the config's CP cost across its Count; for example, cost 6 with count 3 gives 2.
    /// Because this is float division, a Count of 0 gives infinity (or NaN for cost 0) instead of
    /// an exception.
    /// </summary>
    public float CostPerSingleUnit
    {
        get
        {
            return ((float)EntityConfig.CPCost / (float)EntityConfig.Count);
        }
    }

    public int TotalCost
    {
        get
        {
            return EntityConfig.CPCost;
        }
    }

    /// <summary>
    /// A live entity counts as a single unit; config-only info uses the config's Count.
    /// </summary>
    public int TotalCount
    {
        get
        {
            if(EntityRepresenting != null)
            {
                return 1;
            }

            return EntityConfig.Count;
        }
    }

    public int MaxHealth
    {
        get
        {
            return EntityConfig.MaxHealth;
        }
    }
    
    public int RemainingHealth
    {
        get
        {
            return EntityRepresenting != null ? EntityRepresenting.Model.CurrentHealth.AsInt() : EntityConfig.MaxHealth;
        }
    }
    
    public float DPS
    {
        get
        {
            float dps = GetValueFromConfigDependingOnType((atkConfig) => { return (atkConfig.WeaponEffectDefinition.EffectValue / atkConfig.AttackSpeed.AsFloat()); });
            return dps;
        }
    }

    public float Damage
    {
        get
        {
            // The lambda is cached in a static field, so it is created once and shared by all
            // instances.
            if(damageValueGetter == null)
            {
                damageValueGetter = (WeaponConfig atkConfig) => { return atkConfig.WeaponEffectDefinition.EffectValue; };
            }
            
            float damage = GetValueFromConfigDependingOnType(damageValueGetter);
            return damage;
        }
    }

    public float TowerDamage
    {
        get
        {
            if (towerDamageValueGetter == null)
            {
                towerDamageValueGetter = (WeaponConfig atkConfig) => { return atkConfig.WeaponEffectDefinition.BaseBuildingEffectValue; };
            }

            float towerDamage = GetValueFromConfigDependingOnType(towerDamageValueGetter);
            return towerDamage;
        }
    }

    public float Range
    {
        get
        {
            float range = GetValueFromConfigDependingOnType((atkConfig) => { return atkConfig.AttackRange.AsFloat(); });
            return range;
        }
    }

    public float AreaDamageRadius
    {
        get
        {
            float areaDamageRadius = GetValueFromConfigDependingOnType((atkConfig) => { return atkConfig.WeaponEffectDefinition.AreaEffectRadius; });
            return areaDamageRadius;
        }
    }
    
    /// <summary>
    /// Returns infinity when the config lifetime is 0. For a live entity, health is assumed to
    /// drain from MaxHealth to 0 over LifeTime. For example, MaxHealth 100 and LifeTime 20 drain 5
    /// per unit of time, so 40 current health leaves 8.
    /// </summary>
    public float RemainingLifetime
    {
        get
        {
            if(EntityConfig.LifeTime == 0 )
            {
                return Mathf.Infinity;
            }

            if(EntityRepresenting != null)
            {
                float orgConsumePerSec = (MaxHealth / EntityConfig.LifeTime.AsFloat());
                return (EntityRepresenting.Model.CurrentHealth.AsFloat() / orgConsumePerSec); 
            }
            
            return (EntityConfig.LifeTime.AsFloat());
        }
    }

    public float Speed
    {
        get
        {
            return EntityConfig.MoveSpeed.AsFloat();
        }
    }
    
    public UnitType UnitType
    {
        get
        {
            return EntityConfig.UnitType;
        }
    }


    public BaseBuildingInformation TargetedBaseBuilding
    {
        get
        {
            // Only a live entity with attack handlers can be targeting anything; otherwise the
            // result is null.
            if (EntityRepresenting != null && EntityRepresenting.Model.AttackHandlers != null && EntityRepresenting.Model.AttackHandlers.Count > 0)
            {
                AttackHandler primAtkHandler = EntityRepresenting.Model.AttackHandlers.Find((x) => x.WeaponType == WeaponType.Primary);

                if (primAtkHandler.CurrentAttackTarget != null && BaseBuildingIds.Contains(primAtkHandler.CurrentAttackTarget.EntityId))
                {
                    // The targeted building belongs to the enemy of this entity's slot, so that
                    // player is passed along.
                    Player player = Level.Instance.GetPlayerForSlot(Player.GetEnemySlotForSlot(EntityRepresenting.Model.PlayerSlotBelongingTo));
                    return new BaseBuildingInformation(primAtkHandler.CurrentAttackTarget, player);
                }
            }

            return null;
        }
    }

    public UnitStatus UnitStatus
    {
        get
        {
            // The AIInfo text must match a UnitStatus member name exactly; this Enum.Parse
            // overload is case-sensitive and throws otherwise.
            return (UnitStatus)System.Enum.Parse(typeof(UnitStatus), EntityConfig.AIInfo);
        }
    }


    /// <summary>
    /// Treats AreaPosition as bit flags. The result is true when the entity's area shares any bit
    /// with pos, so pos may combine several areas. Needs a live entity.
    /// </summary>
    public bool IsAtPos(AreaPosition pos)
    {
        AreaPosition posInWhichEntIs = MapAreaHandler.Instance.GetAreaPositionOfEntity(EntityRepresenting);
        AreaPosition bool_operation_result = posInWhichEntIs & pos;
        
        return bool_operation_result!= AreaPosition.None;
    }


    private delegate float AttackConfigValueGetter(WeaponConfig config);
    private static AttackConfigValueGetter damageValueGetter;
    private static AttackConfigValueGetter towerDamageValueGetter;

    


    /// <summary>
    /// Spells read SpellConfig; other types read the Primary entry of WeaponConfigs. When that
    /// config is missing the result is 0, so DPS, damage, range and radius all report 0.
    /// </summary>
    private float GetValueFromConfigDependingOnType(AttackConfigValueGetter valueGetter)
    {
        WeaponConfig weaponConfigToGetFrom = null;

        if (EntityConfig.EntityType == EntityType.Spell)
        {
            if (EntityConfig.SpellConfig == null)
            {
                return 0f;
            }

            weaponConfigToGetFrom = EntityConfig.SpellConfig;
        }
        else
        {
            if (EntityConfig.WeaponConfigs == null || !EntityConfig.WeaponConfigs.ContainsKey(WeaponType.Primary))
            {
                return 0f;
            }

            weaponConfigToGetFrom = EntityConfig.WeaponConfigs[WeaponType.Primary];
        }

        return valueGetter(weaponConfigToGetFrom);
    }
}
