/*
 * Sets the overlay text and fires the Animator's Play trigger to show it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialOverlayMessageHandler : MonoBehaviour {
	public Text TxtMsgContent;
	public Animator Animator;
	public void SetupAndShow(string msg)
	{
		TxtMsgContent.text = msg;
		Animator.SetTrigger("Play");
	}
}
