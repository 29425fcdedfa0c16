/// <summary>
/// A scripted unit behaviour, set up for its entity and ticked once per update after deployment.
/// </summary>
public interface IBehaviourTree
{
    void Setup(Entity entity);
    void TickBehaviour();
}
