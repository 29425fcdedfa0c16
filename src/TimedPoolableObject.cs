/*
 * Releases itself to its pool once LifeTime seconds pass after Start or the last Reset. With
 * LifeTime 2, release fires on the first frame the countdown drops below zero.
 */
using UnityEngine;

public class TimedPoolableObject : PoolableObject
{
    [SerializeField]
    private float LifeTime;
    private float remainingLifeTime;

    private void Start()
    {
        resetTime();
    }

    protected override void UpdatePoolableObject()
    {
        base.UpdatePoolableObject();
        remainingLifeTime -= Time.deltaTime;
        if (remainingLifeTime < 0)
            FireOnRelease();
    }

    public override void Reset()
    {
        base.Reset();
        resetTime();
    }

    void resetTime()
    {
        remainingLifeTime = LifeTime;
    }
}
