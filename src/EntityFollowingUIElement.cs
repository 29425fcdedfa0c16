/*
 * Base class for UI elements that track an entity on screen. A subclass calls SetupFollowedEntity
 * once to build a UIElementToWorldPosMapper from the entity, this object, the main camera and
 * Offset. It then calls UpdateUIElementPosition to reposition the element.
 */
using UnityEngine;

public class EntityFollowingUIElement : MonoBehaviour
{
    public Vector2 Offset;

    protected Entity TargetEntity;
    protected UIElementToWorldPosMapper WorldPosMapper;

    protected virtual void SetupFollowedEntity(Entity targetEntity)
    {
        TargetEntity = targetEntity;
        WorldPosMapper = new UIElementToWorldPosMapper();
        WorldPosMapper.Setup(TargetEntity.gameObject, gameObject, Camera.main, Offset);
    }

    protected void UpdateUIElementPosition()
    {
        // Offset is copied in on every update, so changes made after setup still take effect.
        WorldPosMapper.Offset = Offset;
        WorldPosMapper.UpdatePosition();
    }
}
