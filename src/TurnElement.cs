/*
 * Spins its transform around the local Z axis at turnSpeed degrees per second while Enabled.
 */
using UnityEngine;

public class TurnElement : MonoBehaviour
{

	[SerializeField]
	private float turnSpeed = 5f;
	public bool Enabled = true;

	void Update()
	{
		if(Enabled)
		{
		transform.Rotate(Vector3.forward * Time.deltaTime * turnSpeed);
		}
	}
}
