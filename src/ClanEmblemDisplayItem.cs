/*
 * One selectable emblem cell. It shows the badge at its index and reports that index to its
 * callback on click, doing nothing if no callback was set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanEmblemDisplayItem : MonoBehaviour
{
    [SerializeField]
    private Image iconHolder;

    private int index;
    private Action<int> callback;

    public void Initialise(int index, Action<int> callback)
    {
        this.index = index;
        this.callback = callback;
        iconHolder.sprite = GlobalAppData.instance.ClanBadges[index];
    }

    public void OnClick()
    {
        if(callback != null)
        {
            callback(index);
        }
    }
	
}
