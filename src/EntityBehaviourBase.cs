using System;

using UnityEngine;

/// <summary>
/// Base class of all behaviours. Every entity can have num-1 behaviours, which hold the entity action based logic implementation.
/// </summary>
public abstract class EntityBehaviourBase<T> : MonoBehaviour, IEntityBehaviour<T> where T : MonoBehaviour
{
    /// <summary>
    /// Gets the behaviour identifier.
    /// The behaviour is addressable by this identifier whenever it is requested.
    /// </summary>
    /// <value>The behaviour identifier.</value>
    public abstract string BehaviourId { get; }
    /// <summary>
    /// Register to <c>OnIsEnabledChanged</c> to receive information about whenever the behaviour is enabled or disabled.
    /// </summary>
    public event Action<bool> OnIsEnabledChanged = (bool newEnabledState) => { };

    /// <summary>
    /// The <c>EnabledStartStatus</c>is a flag, which determines what state the behaviour starts in.
    /// Set before starting the game, otherwise it will have no effect.
    /// </summary>
    public bool _enabledStartStatus = true;

    /// <summary>
    /// The <c>UsedByGhost</c> is a flag, which determines if the behaviour is running on ghost or not
    /// </summary>
    public bool _usedByGhost;

    /// <summary>
    /// The model of the entity with which it is associated with.
    /// Always available after the Setup()-Method has been called.
    /// </summary>
    protected EntityModel Model;
    /// <summary>
    /// The handler of this behavior
    /// <c>BehaviourHandler</c>
    /// </summary>
    protected T BehaviourHandler;

    /// <summary>
    /// Gets a value indicating whether this <see cref="EntityBehaviourBase"/> is enabled.
    /// </summary>
    /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
    public bool IsEnabled { get; private set; }
    /// <summary>
    /// Gets a value indicating the enabled state of the behaviour on start.
    /// </summary>
    /// <value><c>true</c> if the start is enabled; otherwise, <c>false</c>.</value>
    public bool EnabledStartStatus { get { return _enabledStartStatus; } }
    /// <summary>
    /// Gets a value indicating whether this <see cref="EntityBehaviourBase"/> is used by ghost.
    /// </summary>
    /// <value><c>true</c> if used by ghost; otherwise, <c>false</c>.</value>
    public bool UsedByGhost { get { return _usedByGhost; } }

    /// <summary>
    /// Gets the behaviour handler as entity controller. If handler is behaviour based, result will be null.
    /// </summary>
    /// <value>The behaviour handler as entity controller.</value>
    protected EntityController HandlerAsController
    {
        get
        {
            return BehaviourHandler as EntityController;
        }
    }

    /// <summary>
    /// Gets the behaviour handler as entity view. If handler is controller based, result will be null.
    /// </summary>
    /// <value>The behaviour handler as entity view.</value>
    protected EntityView HandlerAsView
    {
        get
        {
            return BehaviourHandler as EntityView;
        }
    }

    /// <summary>
    /// This method is called to initialize the behavior.
    /// It is supposed to be called by the derived classes and will call the custom Setup()-Method afterwards
    /// </summary>
    /// <param name="model">Model.</param>
    /// <param name="behaviourHandler">Behaviour handler.</param>
    public void Initialize(EntityModel model, T behaviourHandler)
    {
        // When a ghost skips this, it never subscribes to model events, so OnDestroy has nothing
        // to unsubscribe.
        if (model.IsGhost && !UsedByGhost)
            return;

        Setup(model, behaviourHandler);
    }

    /// <summary>
    /// This method is called once in the beginning and is used to setup the initial values of the behaviour in the first place.    /// </summary>
    /// <param name="model">Model.</param>
    /// <param name="behaviourHandler">Behaviour handler.</param>
    protected virtual void Setup(EntityModel model, T behaviourHandler)
    {
        Model = model;

        // These subscriptions are paired with the removals in OnDestroy. Any event added here has
        // to be removed there too.
        Model.OnEntityDropped += HandleEntityDropped;
        Model.OnDeployFinished += HandleEntityDeployed;
        Model.OnStartMoving += HandleStartMoving;
        Model.OnStopMoving += HandleStopMoving;
        Model.OnDestroyed += HandleUnitDesroyed;

        BehaviourHandler = behaviourHandler;
    }

    #region Event Handling Methods
    /// <summary>
    /// This method is called whenever the entity starts moving in some form on the battlefield.
    /// </summary>
    protected virtual void HandleStartMoving() { }

    /// <summary>
    /// This method is called whenever the entity stop moving in some form on the battlefield.
    /// </summary>
    protected virtual void HandleStopMoving() { }

    /// <summary>
    /// This method is called whenever the entity gets destroyed on the battlefield.
    /// </summary>
    /// <param name="obj">Obj.</param>
    protected virtual void HandleUnitDesroyed(Entity obj) { }

    /// <summary>
    /// This method is called whenever the entity gets deployed on the battlefield.
    /// </summary>
    protected virtual void HandleEntityDeployed() { }

    /// <summary>
    /// This method is called whenever the entity gets dropped on the battlefield.
    /// </summary>
    protected virtual void HandleEntityDropped() { }
    #endregion
    /// <summary>
    /// This method is called in the unity LateUpdate() and should be used to retrieve regular updates from the unity engine 
    /// </summary>
    public void HandleUpdate()
    {
        // Until Setup has run, or when a ghost skipped it, updates are ignored.
        if (Model != null)
        {
            UpdateBehaviour();
        }
    }

    /// <summary>
    /// This method is called in the unity LateUpdate() cycle when the game or some behaviours are running. This should do regular updates.
    /// </summary>
    protected virtual void UpdateBehaviour()
    {
    }

    /// <summary>
    /// This method is called on destroy of the behaviour. Everything related to the behaviour (like views, aggro auras, armor indicators, etc.) should be destroyed here.
    /// </summary>
    protected virtual void OnDestroyBehaviour()
    {
    }

    /// <summary>
    /// Updates whether the behaviour is enabled or not. Disabling a behaviour means the entity will lose effect and ability provided by this behaviour. Everything has to be taken care of in the implementation.
    /// </summary>
    /// <param name="newEnabledState">The new value of the behaviour's enabled flag.</param>
    public virtual void SetEnabled(bool newEnabledState)
    {
        // Setting the current value again does nothing, so the enabled or disabled hooks fire only
        // on a real change. IsEnabled starts out false, so asking to disable a fresh behaviour
        // does not call BehaviourDisabled.
        if (IsEnabled == newEnabledState) { return; }
        if (Model == null) { return; }

        IsEnabled = newEnabledState;
        // Listeners are told before the Enabled or Disabled hook runs.
        OnIsEnabledChanged(newEnabledState);
        if (!IsEnabled)
        {
            BehaviourDisabled();
        }
        else if (IsEnabled == true)
        {
            BehaviourEnabled();
        }
    }

    /// <summary>
    /// This method is called whenever the behaviour has been enabled.
    /// </summary>       
    protected virtual void BehaviourEnabled() { }
    /// <summary>
    /// This method is called whenever the behaviour has been disabled.
    /// </summary>
    protected virtual void BehaviourDisabled() { }
    

    public void OnDestroy()
    {
        // Behaviours that were never set up skip both OnDestroyBehaviour and unsubscribing.
        if (Model == null) { return; }
        OnDestroyBehaviour();
        Model.OnEntityDropped -= HandleEntityDropped;
        Model.OnDeployFinished -= HandleEntityDeployed;
        Model.OnStartMoving -= HandleStartMoving;
        Model.OnStopMoving -= HandleStopMoving;
        Model.OnDestroyed -= HandleUnitDesroyed;
    }

    /// <summary>
    /// Prints a message accompanied by the behavour log descriptors. Prints all types with appropiate unity message method.
    /// </summary>
    /// <param name="msg">Msg.</param>
    /// <param name="logType">Log type.</param>
    public void PrintBehaviourMessage(string msg, LogType logType)
    {
        string outString = BehaviourId + ": " + msg;
        switch (logType)
        {
            case LogType.Error:
                Debug.LogError(outString);
                break;
            // Assert and Exception are logged as errors, and unknown types as plain logs.
            case LogType.Assert:
                Debug.LogError(outString);
                break;
            case LogType.Warning:
                Debug.LogWarning(outString);
                break;
            case LogType.Log:
                Debug.Log(outString);
                break;
            case LogType.Exception:
                Debug.LogError(outString);
                break;
            default:
                Debug.Log(outString);
                break;
        }

    }
}
