/*
 * Records where an effect came from. Each factory sets Type and only the fields that kind of
 * origin needs, leaving the rest at their defaults. Readers should check Type before using
 * OriginPlayer, OriginBehaviourEntity, OriginWeaponEffectDef or BehaviourId.
 */
using UnityEngine;

public struct OriginDefinition
{
    public OriginType Type;
    public Player OriginPlayer;
    public Entity OriginBehaviourEntity;
    public WeaponEffectDefinition OriginWeaponEffectDef;
    public string BehaviourId;

    public static OriginDefinition GetStandardUndefinedOrigin()
    {
        // Only Type is set; every other field keeps its default.
        return new OriginDefinition {Type = OriginType.Undefined };
    }

    public static OriginDefinition GetStandardBehaviourOrigin(string behaviourId, Entity behaviourEntity)
    {
        return new OriginDefinition{Type = OriginType.Behaviour, BehaviourId = behaviourId, OriginBehaviourEntity = behaviourEntity};
    }

    public static OriginDefinition GetStandardPlayerOrigin(Player player)
    {
        return new OriginDefinition { Type = OriginType.Player, OriginPlayer = player};
    }

    public static OriginDefinition GetStandardWeaponEffectOrigin(WeaponEffectDefinition weaponEffectDef, Entity sourceEntity, Player playerDealingDamage)
    {
        return new OriginDefinition { Type = OriginType.WeaponEffect, OriginWeaponEffectDef = weaponEffectDef, OriginPlayer = playerDealingDamage};
    }
}
