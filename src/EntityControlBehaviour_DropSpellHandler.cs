/*
 * On drop, hides every drag object that is still present, then spawns the configured unit at the
 * entity's position once after WaitTimeBeforeDrop. The entity is killed when the whole wait has
 * passed. A single stopwatch runs for WaitTimeBeforeDrop + WaitTimeAfterDrop, and DroppedUnit
 * limits the spawn to one. With the defaults of 1 and 4, the unit spawns at about 1 second and the
 * entity is killed at about 5 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Warzone;
using Warzone.Systems;

public class EntityControlBehaviour_DropSpellHandler : EntityBehaviourBase<EntityController> {

    public float WaitTimeBeforeDrop = 1f;
    public float WaitTimeAfterDrop = 4;
    public List<GameObject> DragObjectList;

    private UnitSpawner UnitSpawner;

    public override string BehaviourId
    {
        get
        {
            return "DropSpellHandler";
        }
    }

    private Stopwatch WaitStopWatch;
    private bool DroppedUnit;

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        UnitSpawner = new UnitSpawner();
        // No callback is given for created entities; only the spawn level function is supplied.
        UnitSpawner.Setup(Model.OwnEntity,() => { return Model.EntityConfig.SpawnLevel; }, null);
        WaitStopWatch = new Stopwatch();
        DroppedUnit = false;
    }

    protected override void HandleEntityDropped()
    {
        base.HandleEntityDropped();

        foreach (GameObject go in DragObjectList) {
            if (go != null)
            {
                go.SetActive(false);
            }
        }

        WaitStopWatch.Start(WaitTimeBeforeDrop + WaitTimeAfterDrop);
    }

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();

        WaitStopWatch.UpdateTime();

        // DroppedUnit makes this fire on the first frame past the delay only.
        if (WaitStopWatch.TimePassedSinceStart >= WaitTimeBeforeDrop && !DroppedUnit) {
            DropUnit();
            DroppedUnit = true;
        }

        // Fires once the full before-and-after wait has elapsed.
        if (WaitStopWatch.TimePastNormalized >= 1) {
            FinishDrop();
        }
    }

    private void FinishDrop() {
        Model.Kill();
    }

    private void DropUnit() {

        PlayerSlot targetSlot = Model.PlayerSlotBelongingTo;
        Vector3 targetPos = Model.OwnEntity.transform.position;
        string trooperId = Model.EntityConfig.SpawnUnitId;

        UnitSpawner.SpwanUnit(targetSlot, trooperId, targetPos, false);
    }

    protected override void OnDestroyBehaviour()
    {
        UnitSpawner.Destroy();
    }
}
