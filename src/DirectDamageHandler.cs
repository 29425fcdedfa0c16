/*
 * Applies the weapon effect to the single entity named in the config and then reports that hit. A
 * config without EntityHit only logs a warning.
 */
using System.Collections.Generic;
using UnityEngine;

public class DirectDamageHandler : DamageHandlerBase
{
    public override void DealDamage(DealDamageConfig config)
    {
        if (config.EntityHit == null)
        {
            Debug.LogWarning("DirectDamageHandler: Cannot directly attack an undefined unit.");
            return;
        }
        // The report reads health after ReceiveWeaponEffect has run, which is the reverse order of
        // the area and line handlers.
        DamageEntity(config.EntityHit);
        SendDamageDealtToEntitiesEvent(UsedWeaponEffect, new List<Entity>() { config.EntityHit });
    }

    public void DamageEntity(Entity entity)
    {
        var effect = new WeaponEffect
        {
            SlotDealingEffect = PlayerDealingDamage,
            WeaponEffectDefinition = UsedWeaponEffect
        };
        entity.Controller.ReceiveWeaponEffect(effect, DamageOrigin);
    }
}
