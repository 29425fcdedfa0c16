/*
 * Emblem picker that, on each Initialise, discards its previous cells and builds one
 * ClanEmblemDisplayItem per entry in GlobalAppData's ClanBadges, so each cell's index matches its
 * badge position. Clicking a cell forwards that index to the stored callback and then hides the
 * picker.
 */
using System;
using UnityEngine;

public class ClanIconSelectPopup : MonoBehaviour
{
    [SerializeField]
    private Transform scrollerContent;
    [SerializeField]
    private ClanEmblemDisplayItem prefab;
    private Action<int> callback;

    public void Initialise(Action<int> callback)
    {
        this.callback = callback;
        PopulateScroller();

    }

    private void PopulateScroller()
    {
        int childCount = scrollerContent.childCount;

        if (childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so the old cells still exist while the
            // new ones are being added.
            for (int i = childCount - 1; i >= 0; i--)
            {
                Destroy(scrollerContent.GetChild(i).gameObject);
            }
        }
        int count = GlobalAppData.instance.ClanBadges.Count;
        for (int i = 0; i < count; i++)
        {
            ClanEmblemDisplayItem item;
            item = Instantiate<ClanEmblemDisplayItem>(prefab);
            item.Initialise(i, OnEmblemSelect);
            item.gameObject.transform.position = Vector3.zero;
            // SetParent keeps the world transform by default, so the scale is reset to 1
            // afterwards to undo the parent's scaling.
            item.gameObject.transform.SetParent(scrollerContent);
            item.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    void OnEmblemSelect(int index)
    {
        if(callback != null)
        {
            callback(index);
        }
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
	
}
