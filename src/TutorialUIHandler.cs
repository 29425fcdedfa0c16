/*
 * Registers itself as the static Instance on Awake and forwards overlay messages to its handler.
 */
using UnityEngine;

public class TutorialUIHandler : MonoBehaviour {
	public static TutorialUIHandler Instance;

	public TutorialOverlayMessageHandler OverlayMessageHandler;
	void Awake()
	{
		Instance = this;
	}

	public void ShowTutorialOverlayMessage(string msg)
	{
		OverlayMessageHandler.SetupAndShow(msg);
	}

}
