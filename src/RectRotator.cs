/*
 * Spins this object's RectTransform around its Z axis every frame, by Speed degrees per second
 * scaled by frame time.
 */
using UnityEngine;

public class RectRotator : MonoBehaviour {
	public float Speed;
	private RectTransform _rectTrans;

	public RectRotator()
	{
	}

	private RectTransform RectTransform
	{
		get
		{
			return _rectTrans;
		}
	}

	public void Awake()
	{
		_rectTrans = transform as RectTransform;
	}

	public void Update()
	{
        RectTransform.Rotate(new Vector3(0, 0, Speed * Time.deltaTime));
	}
}
