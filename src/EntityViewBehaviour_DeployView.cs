/// <summary>
/// Shows a deploy timer for the entity in the in-game UI from the moment it is dropped, and removes
/// the timer if the entity is destroyed before deploying. The destroy subscription made in Setup is
/// dropped on deploy, in HandleUnitDesroyed and on teardown, so after deployment a destruction no
/// longer touches the timer here.
/// </summary>
public class EntityViewBehaviour_DeployView : EntityBehaviourBase<EntityView>
{
    #region Properties
    public override string BehaviourId
    {
        get { return "DeployView"; }
    }
    #endregion

    #region Lifecycle
    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.OnDestroyed += HandleUnitDestroy;   
    }
    #endregion

    #region Callbacks

    private void HandleUnitDestroy(Entity ignoredEntity)
    {
        Model.OnDestroyed -= HandleUnitDestroy;
        IngameUI.Instance.RemoveDeployTimerForEntity(Model.OwnEntity);
    }

    protected override void HandleEntityDeployed()
    {
        Model.OnDestroyed -= HandleUnitDestroy;
    }

    protected override void HandleEntityDropped()
    {
        if (IngameUI.Instance != null)
        {
            IngameUI.Instance.CreateDeployTimerForEntity(Model.OwnEntity, useOffset : true);
        }
    }

    protected override void HandleUnitDesroyed(Entity obj)
    {
        Model.OnDestroyed -= HandleUnitDestroy;
    }
    #endregion

    #region Destruction
    protected override void OnDestroyBehaviour()
    {
        Model.OnDestroyed -= HandleUnitDestroy;
    }
    #endregion
}
