/*
 * Counts down the configured deploy time after the entity is dropped, then calls Model.Deploy. A
 * drop creates and starts the stopwatch and sets the action state to Deploying. Each frame,
 * UpdateBehaviour advances the running watch and copies its elapsed time into
 * Model.CurrentDeployTime. If the unit is destroyed mid-countdown, the watch is stopped and
 * unsubscribed so Deploy is not called.
 */
using Warzone;
using Warzone.Systems;

public class EntityControlBehaviour_DeployTime : EntityBehaviourBase<EntityController> {

    private Stopwatch DeployWatch;

    public override string BehaviourId
    {
        get
        {
            return "DeployTime";
        }
    }

    /// <summary>
    /// Each drop creates a new stopwatch with its own subscription.
    /// </summary>
    private void StartTimer() {
        DeployWatch = new Stopwatch();
        DeployWatch.Start(Model.EntityConfig.DeployTime.AsFloat());
        DeployWatch.OnTimeIsUp += HandleDeployTimeUp;
    }

    private void HandleDeployTimeUp() {
        Model.Deploy();
    }

    protected override void UpdateBehaviour()
    {
        // Before the first drop there is no watch, so nothing is tracked.
        if (!IsEnabled || DeployWatch == null) {
            return;
        }

        if (DeployWatch.IsRunning)
        {
            DeployWatch.UpdateTime();
        }

        // This is written even after the watch stops, so CurrentDeployTime keeps the last elapsed
        // value.
        Model.CurrentDeployTime = DeployWatch.TimePassedSinceStart;
    }

    protected override void HandleEntityDeployed()
    {
    }

    protected override void HandleEntityDropped()
    {
        StartTimer();
        Model.CurrentActionState = EntityActionState.Deploying;
    }

    /// <summary>
    /// Only a countdown that is still running needs to be cancelled.
    /// </summary>
    protected override void HandleUnitDesroyed(Entity obj)
    {
        if (DeployWatch == null || !DeployWatch.IsRunning)
        {
            return;
        }

        DeployWatch.OnTimeIsUp -= HandleDeployTimeUp;
        DeployWatch.Stop();

    }
}
