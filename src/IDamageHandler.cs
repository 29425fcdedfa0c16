/*
 * Declares a damage dealer that is set up with its source entity, both player slots and a weapon
 * effect, then deals damage.
 */
using UnityEngine;

public interface IDamageHandler
{
    PlayerSlot EnemyPlayerSlot { get; }
    PlayerSlot PlayerDealingDamage { get; }

    /// <summary>
    /// Hit effect and damage indicator objects are optional and default to null.
    /// </summary>
    void Setup(Entity sourceEntity, PlayerSlot playerDealingDmg, PlayerSlot enemyPlayer, WeaponEffectDefinition usedWeaponEffect, GameObject hitEffect = null,GameObject dmgIndicator=null);
    void DealDamage(DealDamageConfig config);
    void SetWeaponEffect(WeaponEffectDefinition usedWeaponEffect );
}
