/*
 * Pauses and resumes this object's Animator while a card is being dragged. It sets the Animator's
 * "Pause" bool from the start-drag and stop-drag events of CardDragHandler.
 */
using UnityEngine;

public class AnimationPauser : MonoBehaviour
{
	private Animator Animator;

	private void Start()
	{
		Animator = GetComponent<Animator>();
		// Without an Animator nothing is subscribed, so the pause and resume handlers never run
		// against a null Animator.
		if(Animator == null)
		{
			Debug.LogError("AnimationPauser: Missing Animator to handle pause for.");
			return;
		}

		// The events are unsubscribed when this object is destroyed.
		CardDragHandler.Instance.OnStartDraggingCard += PauseAnimation;
		CardDragHandler.Instance.OnStopDraggingCard += ResumeAnimation;
	}

	private void OnDestroy()
	{
		// The drag handler may already be gone during teardown.
		if(CardDragHandler.Instance != null)
		{
			CardDragHandler.Instance.OnStartDraggingCard -= PauseAnimation;
			CardDragHandler.Instance.OnStopDraggingCard -= ResumeAnimation;
		}
	}

	private void PauseAnimation()
	{
		// Skipped while the animator's object is inactive.
		if(Animator.gameObject.activeSelf)
		{
			Animator.SetBool("Pause", true);
		}
	}

	private void ResumeAnimation()
	{
		if(Animator.gameObject.activeSelf)
		{
			Animator.SetBool("Pause", false);
		}
	}
}
