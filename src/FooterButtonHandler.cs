/*
 * Sets the bool parameter named by animName on every listed Animator and shows or hides the
 * optional highlight to match.
 */
using UnityEngine;

public class FooterButtonHandler : MonoBehaviour {

	[SerializeField] private Animator[] animations;
	[SerializeField] private string animName;
	[SerializeField] private GameObject highlight;

	public void SetAnimator(bool bActive) {
		foreach(Animator animation in animations) {
			animation.SetBool(animName, bActive);
		}

		if(highlight != null) {
			highlight.SetActive(bActive);
		}
	}
}
