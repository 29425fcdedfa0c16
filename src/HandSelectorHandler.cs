/*
 * A clickable tab for one hand. It shows the commander's icon and passes its hand data and
 * inspector-set index to the callback given in Initialise.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandSelectorHandler : MonoBehaviour
{
	[SerializeField] private Image icon;
	[SerializeField] private int index;
	[SerializeField] private Image selectedHighlight;

    private HandData data;
    private bool bSelected;

    private System.Action<HandData, int> onClickCallback;

	public void Initialise(HandData data, bool bSelected, System.Action<HandData, int> callback)
	{
        this.data = data;
        this.bSelected = bSelected;
        onClickCallback = callback;

        // Without a commander, the icon keeps whatever sprite it already had.
        if (!string.IsNullOrEmpty(data.generalID))
        {
            icon.sprite = GlobalAppData.instance.GetUnitIcon(data.generalID);
        }
	}

	public void ToggleHighlight(bool bActive)
	{
		selectedHighlight.enabled = bActive;
	}

	public void OnButtonClick()
	{
        if (onClickCallback != null)
        {
            onClickCallback(data, index);
        }
    }
}
