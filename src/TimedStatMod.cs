/*
 * A stat mod whose stopwatch runs for Definition.Duration and raises expiry when that time is up,
 * which StatModSystem uses to remove it. Unlike TickingStatMod, a zero or negative Duration is
 * passed on unchanged.
 */
using UnityEngine;
using Warzone.Systems;

public class TimedStatMod : StatModBase
{
    public TimedStatMod() : base()
    {
    }

    float TotalTime
    {
        get
        {
            return Definition.Duration;
        }
    }

    public override void Setup(StatModDefinition definition, OriginDefinition origin)
    {
        base.Setup(definition, origin);

        LifeTimeWatch = new Warzone.Systems.Stopwatch();
        LifeTimeWatch.OnTimeIsUp += HandleLifeTimeExpired;
        LifeTimeWatch.Start(Definition.Duration);
    }

    public override void UpdateStatMod()
    {
        LifeTimeWatch.UpdateTime();
    }

    void HandleLifeTimeExpired()
    {
        FireOnExpired();
    }

    Warzone.Systems.Stopwatch LifeTimeWatch;
}
