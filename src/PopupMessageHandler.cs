/*
 * Shows one popup's header and body, and shows the cancel button only when the data allows
 * cancelling. On a click, it notifies the popup manager first and then the popup's own callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupMessageHandler : MonoBehaviour
{
	[SerializeField]
	private Text headerTF;
	[SerializeField]
	private Text bodyTF;
	
	[SerializeField]
	private Button cancelButton;
	
	private PopupData data;
	private Action popupCallback;
	public void Initialise(PopupData data, Action popupManagerCallback)
	{
		this.data = data;
		this.popupCallback = popupManagerCallback;
		headerTF.text = data.headerText;
		bodyTF.text = data.bodyText;
		cancelButton.gameObject.SetActive(data.bCancel);
	}

	public void OnClick(bool bConfirm)
	{
		// A cancel click is ignored when the popup has no cancel option.
		if(!bConfirm && !data.bCancel)
			return;
		// Kept in a local because the manager callback can initialise this handler with the next
		// popup, which replaces data.
		PopupData clickedData = data;
			
		if(popupCallback != null)
			popupCallback();
			
		if(clickedData.callback != null)
			clickedData.callback(bConfirm);
	}
}
