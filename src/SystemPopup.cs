/*
 * Shows or hides a message popup with header and body text and stores the OK and cancel callbacks
 * for the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0168	//variable declared but not used.
#pragma warning disable 0219	//variable assigned but not used.
#pragma warning disable 0414

public class SystemPopup : MonoBehaviour
{

	[SerializeField]
	private Text headerTF;
	[SerializeField]
	private Text bodyTF;
	[SerializeField]
	private Button confirmBtn;
	[SerializeField]
	private Button cancelBtn;

	System.Action callbackOK;
	System.Action callbackCancel;

	public void ShowPopup(bool bShow, string strHeader, string strBody, System.Action okFunc = null, System.Action cancelFunc = null)
 {
		// A missing text reference is skipped rather than set.
		if (headerTF)
		{
			headerTF.text = strHeader;

		}
		if (bodyTF)
		{
			bodyTF.text = strBody;
		}
		gameObject.SetActive(bShow);

		callbackOK = okFunc;
		callbackCancel = cancelFunc;

		// The cancel button is shown only when a cancel callback is given.
		if (cancelFunc == null)
		{
			cancelBtn.gameObject.SetActive(false);
		}
		else
		{
			cancelBtn.gameObject.SetActive(true);
		}
	}

	public void OnOK()
	{
		if (callbackOK != null)
		{
			callbackOK();
		}
		else
		{
			// With no OK callback, pressing OK restarts the app through AlmeliaUtility.
			AlmeliaUtility.RestartApp();
		}
	}
}
