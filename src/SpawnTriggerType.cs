/// <summary>
/// What makes EntityControlBehaviour_SpawnUnits spawn: a tick of its "SpawnUnit" stat mod or an
/// animation event.
/// </summary>
public enum SpawnTriggerType
{
    OnStatTick,
    OnAnimationEvent
}
