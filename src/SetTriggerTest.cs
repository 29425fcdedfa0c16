/*
 * Fires the trigger named TriggerName on the assigned Animator when SetTrigger is called.
 */
using UnityEngine;

public class SetTriggerTest : MonoBehaviour {

	public string TriggerName;
	public Animator TriggerTarget;

	public void SetTrigger ()
	{
		TriggerTarget.SetTrigger(TriggerName);
	}
}
