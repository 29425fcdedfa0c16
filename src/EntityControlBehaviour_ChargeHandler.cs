/*
 * Handles a charging unit hitting enemies. A ChargeInfo parsed from the config's generic JSON
 * gives a damage factor for each ChargeState, and the hit relay tracks only entities that pass the
 * condition checker. Every frame, and immediately when ChargeState changes to a value above 0,
 * each tracked entity with a positive factor is damaged once using the primary weapon scaled by
 * that factor, then pushed horizontally away. Without a HitColliderRelay, Setup logs an error and
 * returns before the checker, the damage list and the relay hooks exist.
 */
using UnityEngine;

public class EntityControlBehaviour_ChargeHandler : EntityBehaviourBase<EntityController>
{
    public Triggerable2DColliderRelay HitColliderRelay;

    public float PushStrength;

    private ChargeInfo ChargeInfoDef;
    /// <summary>
    /// Filled in SetupConditionChecker with the not-self, enemy-slot and target-type conditions,
    /// and consulted by the relay through TestTrackEntity.
    /// </summary>
    private ConditionChecker<Entity, Entity> IsValidtargetChecker;

    bool IsCharging;

    System.Collections.Generic.List<Entity> AlreadyHitEntities;
    /// <summary>
    /// Entities in this list aren't damaged again but are still pushed. This class never clears it.
    /// </summary>
    public System.Collections.Generic.List<Entity> EntitiesDealtDamageTo;

    Entity LastAttackedEntity;

    public override string BehaviourId { get { return "ChargeHandler"; } }

    /// <summary>
    /// The current ChargeState indexes ChargeDamage, so state 2 reads ChargeDamage[2], and a state
    /// past the array's end throws.
    /// </summary>
    private float ChargeDamageFactor { get { return ChargeInfoDef.ChargeDamage[Model.GenericData.GetInt("ChargeState")]; } }

    protected override void Setup(EntityModel model, EntityController behaviourHandler) {
        base.Setup(model, behaviourHandler);

        ChargeInfoDef = Stratosphere.JsonWrapper.DeserializeObject<ChargeInfo>(Model.EntityConfig.UnparsedGenericData);

        Model.GenericData.OnValueChanged += HandleValueChanged;
        if (HitColliderRelay == null) {
            PrintBehaviourMessage("Missing Body Collider on " + Model.OwnEntity.name + "!", LogType.Error);
            return;
        }
        SetupConditionChecker();

        EntitiesDealtDamageTo = new System.Collections.Generic.List<Entity>();

        Model.OnCurrentActionStateChanged += HandleActionStateChanged;
        HitColliderRelay.EntityTrackingTestDelegate = TestTrackEntity;
        HitColliderRelay.OnEntityAddedToTrackList += HandleBumpIntoEntity;
        HitColliderRelay.OnEntityRemovedFromTrackList += HandleEntityNoLongerTracked;
    }
    
    private void HandleActionStateChanged(EntityActionState newState) {
       
    }
    
    protected override void OnDestroyBehaviour() {
        base.OnDestroyBehaviour();
        
        HitColliderRelay.OnEntityAddedToTrackList -= HandleBumpIntoEntity;
        HitColliderRelay.OnEntityRemovedFromTrackList -= HandleEntityNoLongerTracked;
        Model.OnCurrentActionStateChanged -= HandleActionStateChanged;
    }


    private void HandleEntityNoLongerTracked(Entity leavingEntity) {
    }

    
    
    private bool TestTrackEntity(Entity entity) {
        return IsValidtargetChecker.Evaluate(entity, Model.OwnEntity);
    }

    private void HandleValueChanged(string valueName) {
        // Only a change of ChargeState to a value above 0 triggers an immediate hit pass.
        if (valueName == "ChargeState" && Model.GenericData.GetInt("ChargeState") > 0 && !IsCharging) {
            HandleStartCharging();
        }
    }

    private void HandleStartCharging() {
        HitColliderRelay.TrackedEntities.For((element, index) => DamageAndPushEntity(element));
    }

    private void SetupConditionChecker() {
        IsValidtargetChecker = new ConditionChecker<Entity, Entity>();
        IsValidtargetChecker.Setup();

        IsValidtargetChecker.AddCondition("NotSelf", (otherEntity, ownEntity) => { return otherEntity != Model.OwnEntity; });
        IsValidtargetChecker.AddCondition("IsEnemy", (otherEntity, ownEntity) => { return otherEntity.Model.PlayerSlotBelongingTo != ownEntity.Model.PlayerSlotBelongingTo; });

        
        IsValidtargetChecker.AddCondition("IsTargetType", (otherEntity, ownEntity) => {

            // The target type string is parsed again on every evaluation.
            UnitType targetType = Warzone.Helper.EnumHelper.ParseValue<UnitType>(ChargeInfoDef.ChargeUnitTargetType); 

            bool result = (targetType == otherEntity.Model.EntityConfig.UnitType);
            
            return result;
        });
    }

    private void HandleBumpIntoEntity(Entity entity) {
    }

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();

        HitColliderRelay.TrackedEntities.For((element, index) => DamageAndPushEntity(element));

    }

    private void DamageAndPushEntity(Entity targetEntity) {
        var damageFactor = ChargeDamageFactor;

        // A factor of 0 or less skips both the damage and the push.
        if (ChargeDamageFactor <= 0)
            return;

        if (!EntitiesDealtDamageTo.Contains(targetEntity)) {
                          
            var primaryWeaponEffectDef = Model.EntityConfig.WeaponConfigs[WeaponType.Primary].WeaponEffectDefinition;
            // The primary weapon's definition is scaled by the current charge factor before a
            // damage handler is chosen for it.
            primaryWeaponEffectDef.AdjustEffectValuesByFactor(damageFactor);

            var damageDef = DamageHandlerBase.GetDamageHandlerForDamageDef(primaryWeaponEffectDef);
            // The target's own slot is passed as the enemy slot.
            damageDef.Setup(this.Model.OwnEntity, this.Model.PlayerSlotBelongingTo, targetEntity.Model.PlayerSlotBelongingTo, primaryWeaponEffectDef);

            damageDef.DealDamage(DealDamageConfig.GetSimpleConfig(targetEntity));

            EntitiesDealtDamageTo.Add(targetEntity);
        }

        Vector2 direction = (targetEntity.transform.position - this.Model.OwnEntity.transform.position).ToVector2();
        // Zeroing y keeps the push horizontal. Multiplying by mass gives every body roughly the
        // same acceleration, and a target straight above or below gets a zero direction and no
        // push.
        direction.y = 0;
        targetEntity.Model.Rigidbody2D.AddForce(direction.normalized * PushStrength * targetEntity.Model.Rigidbody2D.mass);
        Debug.Log("PushDirection is: " + (direction.normalized * PushStrength * targetEntity.Model.Rigidbody2D.mass));
    }

}
