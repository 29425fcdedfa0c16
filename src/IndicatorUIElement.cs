/*
 * Keeps an animated UI indicator on a target and plays its Play trigger when set up. The target is
 * either a world entity, projected into the canvas every frame by a UIElementToWorldPosMapper, or
 * another RectTransform. In entity mode it subscribes to the entity model's OnDestroyed event and
 * removes itself when that event fires. Remove unsubscribes first and then destroys the indicator
 * object.
 */
using UnityEngine;

public class IndicatorUIElement : MonoBehaviour {

	public Animator MainAnimator;

	UIElementToWorldPosMapper PositionMapper;
	RectTransform FollowedRectTrans;
	Entity IndicatedEntity;
	public void Setup(Entity entityToIndicate)
	{
		PositionMapper = new UIElementToWorldPosMapper();
		PositionMapper.Setup(entityToIndicate.gameObject, gameObject, Camera.main, Vector2.zero);

		MainAnimator.SetTrigger("Play");

		//listen to entity removed
		entityToIndicate.Model.OnDestroyed += HandleTargetEntityDestroyed;
		IndicatedEntity = entityToIndicate;
	}

	public void Setup(RectTransform uiPos)
	{
		FollowedRectTrans = uiPos;
		MainAnimator.SetTrigger("Play");
	}


	void HandleTargetEntityDestroyed(Entity indicatedEntity)
	{
		indicatedEntity.Model.OnDestroyed -= HandleTargetEntityDestroyed;
		Remove();
	}

	public void Remove()
	{
		if (IndicatedEntity != null)
		{
			IndicatedEntity.Model.OnDestroyed -= HandleTargetEntityDestroyed;
		}
		Destroy(gameObject);
	}

	void Update()
	{
		if(PositionMapper != null)
		{
		PositionMapper.UpdatePosition();
		}
		else
		{
			// Without an entity mapper, the followed rect's world position is copied every frame.
			transform.position = FollowedRectTrans.position;
		}
	}
}
