/*
 * Launches drop pods on a schedule after the entity is dropped, then kills the entity once all
 * launch times plus a final wait have passed. Setup copies DropPodGos into a pending list and
 * prepares a UnitSpawner. The spawner's created entities are flagged for alternative spawn, made
 * to drop, and counted when they land. After HandleEntityDropped starts LaunchTimer,
 * UpdateBehaviour activates each pending pod whose launch time has passed and removes it and its
 * time from the pending lists. SpawnTrooper spawns the configured unit at a pod by its index in
 * DropPodGos.
 */
using System.Collections.Generic;
using UnityEngine;
using Warzone;
using Warzone.Systems;

public class EntityControlBehaviour_DropPodHandler : EntityBehaviourBase<EntityController> {

    public List<GameObject> DropPodGos;
    /// <summary>
    /// Seconds after the drop at which the pod at the same index is activated.
    /// </summary>
    public List<float> DropPodsLaunchTimes;
    /// <summary>
    /// Extra seconds after the sum of all launch times before the entity is killed.
    /// </summary>
    public float WaitTimeAfterLastDrop = 6;

   

    /// <summary>
    /// Pods not yet activated; this list shrinks as pods launch, while DropPodGos stays whole so
    /// SpawnTrooper indices keep their meaning.
    /// </summary>
    private List<GameObject> DropPodGOs_internal;

    private Stopwatch LaunchTimer;

    private UnitSpawner UnitSpawner;


    private int UnitsSpawned;

    

    public override string BehaviourId
    {
        get
        {
            return "DropPodHandler";
        }
    }

    private Entity LastCreatedEntity;
    

    private bool AllUnitsSpawned
    {
        get
        {
            return UnitsSpawned == DropPodGos.Count -1;
        }
    }

    /// <summary>
    /// Sums the launch times: with 1, 2 and 3, plus the default wait of 6, the entity is killed 12
    /// seconds after the drop.
    /// </summary>
    private float TotalSpawnTimes
    {
        get
        {
            float totalTime = 0;
            DropPodsLaunchTimes.ForEach(x => {
                totalTime += x;
            });
            return totalTime;
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        
        DropPodGOs_internal = new List<GameObject>();

        foreach (GameObject pod in DropPodGos) {
            DropPodGOs_internal.Add(pod);
        }

       
        UnitSpawner = new UnitSpawner();
        // The spawn level is passed as a function that reads the entity config, and created
        // entities are routed to HandleLevelCreatedEntity.
        UnitSpawner.Setup(Model.OwnEntity, () => { return Model.EntityConfig.SpawnLevel; }, HandleLevelCreatedEntity);
    }

    

    /// <summary>
    /// Flags the new entity to use the alternative spawn, makes it drop, and listens for it landing
    /// so the count can go up.
    /// </summary>
    private void HandleLevelCreatedEntity(Entity createdEntity)
        
    {
        LastCreatedEntity = createdEntity;
        createdEntity.Model.GenericData.SetBool(EntityModel.GenericDataEntries.UseAlternativeSpawn,true);
        createdEntity.Model.FireOnSpecificDropCall();
        createdEntity.Model.OnEntityDropped += HandleSpawnedEntityDropped;
    }

    /// <summary>
    /// Removes the handler from the most recently created entity and counts one landed unit.
    /// </summary>
    private void HandleSpawnedEntityDropped() {
        LastCreatedEntity.Model.OnEntityDropped -= HandleSpawnedEntityDropped;
        UnitsSpawned++;
    }

    /// <summary>
    /// Called when the full launch duration runs out; it stops the timer and kills this entity.
    /// </summary>
    private void HandleTimeOver() {
        LaunchTimer.Stop();
        Model.Kill();
    }

    protected override void UpdateBehaviour()
    {

        if (LaunchTimer == null) {
            return;
        }

        LaunchTimer.UpdateTime();

        // Copies are edited inside the loop, so the lists being iterated by index stay unchanged
        // until the swap below.
        List<float> newLaunchTimeList = new List<float>();
        List<GameObject> newDropPodInternal = new List<GameObject>();
        DropPodsLaunchTimes.ForEach(x => {
            newLaunchTimeList.Add(x);
        });
        DropPodGOs_internal.ForEach(x => {
            newDropPodInternal.Add(x);
        });

        for (int i = 0;i < DropPodsLaunchTimes.Count; i++) {
            // A pod whose time is at or before the elapsed time is activated and removed from both
            // pending lists, so later frames don't process it again.
            if (DropPodsLaunchTimes[i] <= LaunchTimer.TimePassedSinceStart) {
                newLaunchTimeList.Remove(DropPodsLaunchTimes[i]);
                DropPodGOs_internal[i].gameObject.SetActive(true);
                newDropPodInternal.Remove(DropPodGOs_internal[i]);

            }
        }

        DropPodsLaunchTimes = newLaunchTimeList;
        DropPodGOs_internal = newDropPodInternal;
    }

    /// <summary>
    /// The timer spans every launch time plus the final wait, and its expiry kills the entity.
    /// </summary>
    protected override void HandleEntityDropped()
    {
        LaunchTimer = new Stopwatch();
        LaunchTimer.Start(TotalSpawnTimes + WaitTimeAfterLastDrop);
        LaunchTimer.OnTimeIsUp += HandleTimeOver;
    }

    /// <summary>
    /// dropPodIndex indexes the full DropPodGos list, so it is not affected by pods already
    /// launched.
    /// </summary>
    public void SpawnTrooper(int dropPodIndex) {

        PlayerSlot targetSlot = Model.PlayerSlotBelongingTo;
        Vector3 targetPos = DropPodGos[dropPodIndex].transform.position;
        string trooperId = Model.EntityConfig.SpawnUnitId;

        UnitSpawner.SpwanUnit(targetSlot, trooperId, targetPos, false);
    }

    protected override void OnDestroyBehaviour()
    {
        UnitSpawner.Destroy();
    }
}
