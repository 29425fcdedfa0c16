/*
 * Shows a fill image over an entity while it deploys and re-anchors it to the entity's viewport
 * position every frame. SetupForEntity reads the total deploy time from the entity config, draws
 * the initial fill and subscribes to the model's deploy-time and deploy-finished events. On finish
 * it asks IngameUI to remove it.
 */
using TrueSync;
using UnityEngine;

public class DeployTimer : MonoBehaviour
{

    public WarzoneImage FillSprite;
    public Vector2 Offset = new Vector2(0f, 0f);

    public Entity ObservedEntity;

    private FP TotalDeployTime;

    public void SetupForEntity(Entity entity)
    {
        ObservedEntity = entity;
        TotalDeployTime = entity.Model.EntityConfig.DeployTime;
        UpdateFill(TotalDeployTime);
       
        entity.Model.OnDeployTimeChanged += UpdateFill;
        entity.Model.OnDeployFinished += HandleDeployFinished;

        UpdatePosition(entity);
    }

    private void HandleDeployFinished()
    {
        IngameUI.Instance.RemoveDeployTimer(this);
    }

    private void Update()
    {
        UpdatePosition(ObservedEntity);
    }

    private void UpdateFill(FP currentDeployTime)
    {
        // At setup the current time equals the total, so the fill starts at 0; a current time of 1
        // with a total of 4 gives 1 - 0.25 = 0.75.
        FP fillPercentage = currentDeployTime / TotalDeployTime;
        FillSprite.fillAmount = (1 - fillPercentage).AsFloat();
    }

    public void UpdatePosition(Entity entity)
    {
        var projectedPosition = (Vector2)Camera.main.WorldToViewportPoint(entity.transform.position);
        RectTransform thisRectTransform = (RectTransform)transform;
        // Setting both anchors to the viewport point makes Offset relative to the entity's
        // projected position.
        thisRectTransform.anchorMin = thisRectTransform.anchorMax = projectedPosition;
        thisRectTransform.anchoredPosition = Offset;
    }

}
