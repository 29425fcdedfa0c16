/*
 * Places a UI element over a world object. Setup stores the target, the camera, the offset and the
 * RectTransforms of the element and its parent. Each UpdatePosition call scales the target's
 * viewport position to the parent's size.
 */
using UnityEngine;

public class UIElementToWorldPosMapper {

	public GameObject GameObjectToFollow;
	public Vector2 Offset;
	public Vector3 UnitOffset;


	private RectTransform ThisRectTrans;
	private RectTransform ParentRectTrans;

	private Camera ReferenceCamera;

	public void Setup(GameObject gameObjectToFollow,
		              GameObject uiElement, Camera refCamera, Vector2 offset)
	{
		GameObjectToFollow = gameObjectToFollow;
		Offset = offset;
		ReferenceCamera = refCamera;


		ParentRectTrans = uiElement.transform.parent as RectTransform;
		ThisRectTrans = uiElement.transform as RectTransform;
	}

	public void UpdatePosition()
	{
		Vector2 pos = (Vector2)ReferenceCamera.WorldToViewportPoint(GameObjectToFollow.transform.position + UnitOffset);
		//calc canvas limits
		pos.x *= ParentRectTrans.rect.width;
		pos.y *= ParentRectTrans.rect.height;

		// Example: viewport (0.5, 0.25) in an 800 by 600 parent gives (400, 150) before Offset is
		// added.
		pos += Offset;

		ThisRectTrans.anchoredPosition = pos;
	}
}
