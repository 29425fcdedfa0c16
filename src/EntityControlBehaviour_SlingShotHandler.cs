/*
 * Lets the player aim a shot by dragging this entity. While the drag lasts, the target is
 * recomputed and stored in the model's generic data; on release, a missile is spawned toward the
 * last stored target. The handlers subscribe to global InputHandler events and are removed in
 * OnDestroyBehaviour.
 */
using Zalvitia.Common;
using Quarrymen;
using TrueSync;
using UnityEngine;
using Warzone.Helper;
using Warzone.Systems;

public class EntityControlBehaviour_SlingShotHandler : EntityBehaviourBase<EntityController>
{
    public float TargetVectorFactor;
    public float TargetMinDistance;
    public GameObject MissilePrefab;

    private bool CurrentlyDragging;

    public override string BehaviourId
    {
        get { return "SlingShotHandler"; }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        InputHandler.Instance.OnStartedDraggingEntity += HandleStartedDragging;
        InputHandler.Instance.OnDraggingEntity += HandleDragging;
        InputHandler.Instance.OnStopDragging += HandleStopDragging;
        // HasSlingShotTarget is true only between the start and the stop of a drag of this entity.
        Model.GenericData.SetBool("HasSlingShotTarget", false);
    }

    private void HandleStartedDragging(Entity draggedEntity)
    {
        // Drag events arrive for any entity, so only a drag of this entity sets the flag that the
        // later handlers check.
        if (draggedEntity == Model.OwnEntity)
        {
            CurrentlyDragging = true;
            Model.GenericData.SetBool("HasSlingShotTarget", true);
            UpdateHitPos(InputHandler.Instance.StartDragPos, InputHandler.Instance.CurrentDragPos);
        }
    }

    private void HandleDragging(Entity draggedEntity)
    {
        if (CurrentlyDragging)
        {
            UpdateHitPos(InputHandler.Instance.StartDragPos, InputHandler.Instance.CurrentDragPos);
        }
    }

    private void UpdateHitPos(Vector3 startDragPos, Vector3 currentDragPos)
    {
        // The drag vector points from the pointer back to the drag start, so the target lies
        // opposite the pull, scaled by TargetVectorFactor. For example, an entity at the origin, a
        // drag from (0,0,0) to (-2,-1,0) and a factor of 3 give a target of (6,3,0).
        Vector3 dragVector = startDragPos - currentDragPos;

        Vector3 targetPosition = Model.OwnEntity.transform.position + dragVector * TargetVectorFactor;

        Model.GenericData.SetField<Vector3>("SlingShotTargetPosition", targetPosition);

    }

    private void HandleStopDragging(Vector3 obj)
    {
        // This fires on any drag stop, but acts only when this entity is being dragged, and uses the
        // last stored target position.
        if (!CurrentlyDragging)
        {
            return;
        }
        CreateProjectileObject(Model.GenericData.GetFieldValue<Vector3>("SlingShotTargetPosition"));
        Model.GenericData.SetBool("HasSlingShotTarget", false);
        CurrentlyDragging = false;
    }

    private GameObject CreateProjectileObject(Vector3 targetPos)
    {
        // The missile is instantiated directly at the entity's position. It uses the primary
        // weapon effect of the config for unit id ud_1_02 at this entity's level.
        GameObject projectileGo = GameObject.Instantiate<GameObject>(MissilePrefab, Model.OwnEntity.transform.position, Quaternion.identity);

        EntityConfig projectileConf = EntityConfig.GetConfigForUnitId("ud_1_02", Model.EntityConfig.Level);

        ProjectileBase missileScript = projectileGo.GetComponent<ProjectileBase>();
        if (missileScript != null)
        {
            missileScript.Initialize(Model.OwnEntity, targetPos, Model.PlayerSlotBelongingTo,
                Player.GetEnemySlotForSlot(Model.PlayerSlotBelongingTo), projectileConf.WeaponConfigs[WeaponType.Primary].WeaponEffectDefinition);
        }

        return projectileGo;
    }

    protected override void OnDestroyBehaviour()
    {
        base.OnDestroyBehaviour();
        // Removing the handlers stops the InputHandler singleton from calling this behaviour after
        // it is destroyed.
        InputHandler.Instance.OnStartedDraggingEntity -= HandleStartedDragging;
        InputHandler.Instance.OnDraggingEntity -= HandleDragging;
        InputHandler.Instance.OnStopDragging -= HandleStopDragging;
    }
}
