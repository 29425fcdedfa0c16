/*
 * A stat mod that fires a tick every Definition.TickInterval and expires when its stopwatch's time
 * is up. A Duration of zero or less starts it with no time limit, unless MakeItRunForDuration sets
 * one later. It advances only when UpdateStatMod is called, which StatModSystem.Update does for
 * each stored mod.
 */
using UnityEngine;
using Warzone.Systems;

public class TickingStatMod : StatModBase
{
    public TickingStatMod() : base()
    {

    }

    public override void Setup(StatModDefinition definition, OriginDefinition origin)
    {
        base.Setup(definition, origin);
        TickWatch = new Stopwatch();
        TickWatch.OnIntervalReached += HandleTimeToTick;
        TickWatch.OnTimeIsUp += HandleTimeIsUp;
        float lifeTime = float.PositiveInfinity;

        if (Definition.Duration > 0.0f)
        {
            lifeTime = Definition.Duration;
        }

        TickWatch.StartWithIntervals(lifeTime, Definition.TickInterval);
    }

    /// <summary>
    /// The new limit is measured from the start: with 3 seconds elapsed and runTime 5, the running
    /// duration becomes 8.
    /// </summary>
    public void MakeItRunForDuration(float runTime)
    {
        float newRunTime = TickWatch.TimePassedSinceStart + runTime;
        TickWatch.SetRunningDuration(newRunTime);
    }

    void HandleTimeToTick()
    {
        FireOnTick();
    }

    void HandleTimeIsUp()
    {
        FireOnExpired();
    }

    public override void UpdateStatMod()
    {
        TickWatch.UpdateTime();
    }

    Stopwatch TickWatch;
}
