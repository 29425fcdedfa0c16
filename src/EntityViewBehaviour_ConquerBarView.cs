/// <summary>
/// Creates a conquer bar in the in-game UI for this entity at one of two moments. With OnGameStart
/// it waits once for the camera's zoom-in animation to finish. With OnBehaviourActive it creates
/// the bar whenever the behaviour is enabled and destroys it when the behaviour is disabled.
/// </summary>
public class EntityViewBehaviour_ConquerBarView : EntityBehaviourBase<EntityView>
{
    #region Properties
    public override string BehaviourId
    {
        get { return "ConquerBarView"; }
    }
    public enum ShowConquerBarType
    {
        OnGameStart,
        OnBehaviourActive
    }

    public ShowConquerBarType ShowType;
    #endregion

    #region Lifecycle
    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        if (ShowType == ShowConquerBarType.OnGameStart)
        {
            // Prevent accessing before initialization
            if (InGameCameraController.Instance != null)
            {
                InGameCameraController.Instance.OnZoomInAnimationFinished += HandleZoomInFinished;
            }
        }
    }

    private void HandleZoomInFinished()
    {
        // Unsubscribes first, so each subscription creates the bar only once.
        InGameCameraController.Instance.OnZoomInAnimationFinished -= HandleZoomInFinished;
        CreateConquerBarForEntity();
    }

    private void CreateConquerBarForEntity()
    {
        if (IngameUI.Instance != null)
        {
            IngameUI.Instance.CreateConquerBarForEntity(Model.OwnEntity);
        }
    }

    protected override void BehaviourEnabled()
    {
        base.BehaviourEnabled();
        if (ShowType == ShowConquerBarType.OnBehaviourActive)
        {
            CreateConquerBarForEntity();
        }
    }

    protected override void BehaviourDisabled()
    {
        base.BehaviourDisabled();
        if (ShowType == ShowConquerBarType.OnBehaviourActive)
        {
            IngameUI.Instance.DestroyConquerBarForEntity(Model.OwnEntity);
        }
    }

    protected override void OnDestroyBehaviour()
    {
        // Removing a handler that was never added, as under OnBehaviourActive, leaves the event
        // unchanged.
        InGameCameraController.Instance.OnZoomInAnimationFinished -= HandleZoomInFinished; 
    }
    #endregion
}
