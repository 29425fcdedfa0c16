/// <summary>
/// Receives the named animation events that an AnimationEventRelay forwards.
/// </summary>
public interface IAnimationEventTarget
{
    void HandleEventWithName(string eventName);
}
