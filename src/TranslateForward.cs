/*
 * Moves the object along its starting up axis at MoveSpeed units per second and destroys it once
 * the stopwatch reports MoveTime seconds have passed.
 */
using UnityEngine;
using Warzone.Systems;

public class TranslateForward : MonoBehaviour
{
	public float MoveSpeed;

	public float MoveTime;

	private Vector3 Direction;

	private Stopwatch LifeTimeWatch;

	private void Start()
	{
		// Read only once, so later rotation does not steer the object.
		Direction = base.transform.up;
		LifeTimeWatch = new Stopwatch();
		LifeTimeWatch.Start(MoveTime);
		LifeTimeWatch.OnTimeIsUp += HandleTimeUp;
	}

	private void HandleTimeUp()
	{
		LifeTimeWatch.OnTimeIsUp -= HandleTimeUp;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void Update()
	{
		LifeTimeWatch.UpdateTime();
		base.transform.position += Direction * Time.deltaTime * MoveSpeed;
	}
}
