/*
 * Sets or clears the Animator boolean named BooleanName through two parameterless public methods.
 */
using UnityEngine;

public class SetAnimatorBoolean : MonoBehaviour {
	public Animator Animator;
	public string BooleanName;

	public void ActivateBoolean () {
		Animator.SetBool(BooleanName, true);
	}

	public void DeactivateBoolean () {
		Animator.SetBool(BooleanName, false);
	}
}
