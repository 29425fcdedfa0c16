/*
 * Turns health and shield changes on the entity model into visual feedback. Setup subscribes
 * handlers to the model's health, shield, regen, break and revive events, and creates EffectTimer.
 * Each shield event picks a pooled prefab and places it either under ShieldFXsRoot or at the
 * entity's position. Damage from an outside source swaps the entity to its hit-effect material and
 * starts EffectTimer, which UpdateBehaviour advances each update while it is running. When the
 * timer runs out, the material for the owning player slot is reapplied and the timer is stopped.
 */
using DigitalOpus.MB.Core;
using UnityEngine;
using Warzone;
using Warzone.Systems;

public class EntityViewBehaviour_OnHealthChangeEffect : EntityBehaviourBase<EntityView>
{
    public bool FlashEffect;
    public Transform ShieldFXsRoot;
    public PoolableObject ShieldHitFX;
    public PoolableObject ShieldBrakeFX;
    public PoolableObject ShieldRegenFX;
    /// <summary>
    /// Duration handed to EffectTimer.Start for each hit, which sets how long the hit material
    /// stays on before the player-slot material returns.
    /// </summary>
    public float HitEffectLength = 0.01f;
    /// <summary>
    /// Created in Setup and null before it, so HandleEntityDamaged and UpdateBehaviour depend on
    /// Setup having run first.
    /// </summary>
    private Stopwatch EffectTimer = null;
    public enum ShieldEffectType
    {
        None,
        ShieldHit,
        ShieldBreak,
        ShieldRegen
    }

    public override string BehaviourId
    {
        get
        {
            return "OnHealthChangeEffect";
        }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.OnCurrentHealthUpdated += HandleHealthChanged;
        Model.OnCurrentShieldUpdated += HandleShieldChanged;
        Model.OnShieldRegenerated += HandleShieldRegenerated;
        Model.OnRevive += HandleUnitRevived;
        Model.OnShieldBroke += HandleShieldBroke;
        EffectTimer = new Stopwatch();
        EffectTimer.OnTimeIsUp += HandleEffectTimeUp;
    }

    protected override void OnDestroyBehaviour()
    {
        base.OnDestroyBehaviour();
        Model.OnCurrentHealthUpdated -= HandleHealthChanged;
        Model.OnCurrentShieldUpdated -= HandleShieldChanged;
        Model.OnShieldRegenerated -= HandleShieldRegenerated;
        Model.OnRevive -= HandleUnitRevived;
        Model.OnShieldBroke -= HandleShieldBroke;
    }

    /// <summary>
    /// Only a drop in shield value counts as a hit: 50 to 30 spawns ShieldHitFX, while 30 to 50 or
    /// an unchanged value spawns nothing. The selfDamage flag is not consulted here, unlike for
    /// health.
    /// </summary>
    private void HandleShieldChanged(Entity self, float oldShieldVal, float newShieldVal, bool selfDamage)
    {
        if (oldShieldVal > newShieldVal)
        {
            SpawnShieldEffect(ShieldEffectType.ShieldHit);
        }
    }

    private void HandleShieldBroke()
    {
        SpawnShieldEffect(ShieldEffectType.ShieldBreak);
    }

    private void HandleShieldRegenerated()
    {
        SpawnShieldEffect(ShieldEffectType.ShieldRegen);
    }

    private void SpawnShieldEffect(ShieldEffectType effectType)
    {
        // Stays null for None and for any prefab field left empty, and that ends the method before
        // any asset is requested.
        PoolableObject selectedEffectPrefab = null;
        switch (effectType)
        {
            case ShieldEffectType.ShieldHit:
                selectedEffectPrefab = ShieldHitFX;
                break;
            case ShieldEffectType.ShieldBreak:
                selectedEffectPrefab = ShieldBrakeFX;
                break;
            case ShieldEffectType.ShieldRegen:
                selectedEffectPrefab = ShieldRegenFX;
                break;
            default:
                PrintBehaviourMessage("Unhandled shield effect tpye: " + effectType.ToString(), LogType.Warning);
                break;
        }

        if (selectedEffectPrefab == null)
        {
            return;
        }

        IPoolable effect = AssetProvider.Instance.GetAsset(selectedEffectPrefab);
        // With a root, the effect is parented to it at zero local offset and so moves with it.
        // Without one, the effect is only placed at the entity's current world position.
        if (ShieldFXsRoot != null)
        {
            effect.GetRootObject().transform.SetParent(ShieldFXsRoot);
            effect.GetRootObject().transform.localPosition = Vector3.zero;
        }
        else
        {
            effect.GetRootObject().transform.position = Model.OwnEntity.transform.position;
        }

    }

    /// <summary>
    /// Each handler is removed before it is added again, so a revive does not stack a second copy
    /// of a handler that was already subscribed once.
    /// </summary>
    private void HandleUnitRevived()
    {
        Model.OnCurrentHealthUpdated -= HandleHealthChanged;
        Model.OnCurrentHealthUpdated += HandleHealthChanged;
        Model.OnCurrentShieldUpdated -= HandleShieldChanged;
        Model.OnCurrentShieldUpdated += HandleShieldChanged;
        Model.OnShieldRegenerated -= HandleShieldRegenerated;
        Model.OnShieldRegenerated += HandleShieldRegenerated;
        Model.OnRevive -= HandleUnitRevived;
        Model.OnRevive += HandleUnitRevived;
        Model.OnShieldBroke -= HandleShieldBroke;
        Model.OnShieldBroke += HandleShieldBroke;
    }

    private void HandleHealthChanged(Entity entity, float oldHealth, float newHealth, bool selfAfflicted)
    {
        // Damage the entity dealt itself does not flash. A drop from 100 to 80 with selfAfflicted
        // false starts the hit effect, but the same drop with selfAfflicted true does nothing.
        if (newHealth < oldHealth && !selfAfflicted)
        {
            HandleEntityDamaged();
        }

        if (newHealth > oldHealth)
        {
            // Healing
            HandleEntityHealed();
        }
    }

    private void HandleEntityDamaged()
    {
        // Every hit calls Start on the same timer, and the hit material stays on until
        // HandleEffectTimeUp restores the player-slot material.
        EffectTimer.Start(HitEffectLength);
        Model.SetupMaterialForTargetSlot(MaterialTarget.HitEffect);
    }

    private void HandleEntityHealed()
    {
    }


    /// <summary>
    /// Reverses HandleEntityDamaged by reapplying the owning player's material. It then stops the
    /// timer so UpdateBehaviour no longer advances it.
    /// </summary>
    private void HandleEffectTimeUp()
    {
        Model.SetupMaterialForCurrentPlayerSlot();
        EffectTimer.Stop();
    }

    protected override void UpdateBehaviour()
    {
        if (EffectTimer.IsRunning)
        {
            EffectTimer.UpdateTime();
        }
    }

    /// <summary>
    /// Only the health handler is detached here; the remaining subscriptions are removed in
    /// OnDestroyBehaviour.
    /// </summary>
    protected override void HandleUnitDesroyed(Entity obj)
    {
        Model.OnCurrentHealthUpdated -= HandleHealthChanged;
    }
}
