/// <summary>
/// Interface / Contract that a behaviour on an entity needs to follow
/// </summary>
/// <typeparam name="T">The behaviour handler that this behaviour uses, concrete steam of behaviour implementations are required to pass
/// in their own typed behaviour handler type, as this allows useful non object casting / boxing. You pass in the type of the behaviour
/// itself to solve the circular referencing issue of behaviours that inherit from each other. As well as passing it into the handler
/// you use this type param to define the type of this behaviour interface as well</typeparam>
public interface IEntityBehaviour<T>
{
    /// <summary>
    /// Provides the unique name of this behaviour
    /// </summary>
    string BehaviourId { get; }

    /// <summary>
    /// Gets whether this behaviour is currently enabled or disabled
    /// </summary>
    bool IsEnabled { get; }

    /// <summary>
    /// Gets whether the enable state this behaviour intially starts in
    /// </summary>
    bool EnabledStartStatus { get; }

    /// <summary>
    /// Gets whether or not this behaviour is used by ghost entities
    /// </summary>
    bool UsedByGhost { get; }
    
    /// <summary>
    /// Receives the entity model and a handler already typed as T. Concrete behaviours can use
    /// their own handler type directly instead of casting from object. EnabledStartStatus gives the
    /// initial enabled state, and SetEnabled changes it afterwards.
    /// </summary>
    void Initialize(EntityModel model, T behaviourHandler);

    /// <summary>
    /// Enables or disables this behaviour
    /// </summary>
    void SetEnabled(bool newEnabledState);

    /// <summary>
    /// MonoBehaviour Update, all concrete behaviour Update logic should
    /// go in this funciton
    /// </summary>
    void HandleUpdate();
}
