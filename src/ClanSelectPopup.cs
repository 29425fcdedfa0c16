/*
 * Lists clans in a scroll view and lets the player search for others. Initialise stores the info
 * popup and join callback, then PopulateScroller clears the old rows and creates one
 * ClanScrollerEntry per clan, passing those stored values with joining on and rank display off.
 * The "search" command checks the typed text against the allowed characters. It then asks the
 * backend for matching clans, and SearchCallback rebuilds the rows from the results through the
 * same method. The "close" command only deactivates the popup.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class ClanSelectPopup:MonoBehaviour
{
    [SerializeField]
    private Transform contentHolder;
    [SerializeField]
    private ClanScrollerEntry scrollerPrefab;
    [SerializeField]
    private InputField clanSearchField;
    private ClanInfoPopup infoPopupInstance;
    private Action<string> joinClanFunc;

    public void Initialise(List<ClanData> clans, ClanInfoPopup infoPopup, Action<string> joinClanFunc)
    {
        this.infoPopupInstance = infoPopup;
        this.joinClanFunc = joinClanFunc;
        this.PopulateScroller(clans);
    }

    private void PopulateScroller(List<ClanData> clans)
    {
        int childCount = this.contentHolder.childCount;
        if (childCount > 0)
        {
            // The old rows are destroyed before new ones are added, so each call replaces the list
            // instead of appending to it. The loop walks from the last child down to index 0.
            for (int index = childCount - 1; index >= 0; --index)
                UnityEngine.Object.Destroy((UnityEngine.Object) this.contentHolder.GetChild(index).gameObject);
        }
        // An empty list leaves the holder empty, because the clearing above has already run.
        if (clans.Count <= 0)
            return;
        using (List<ClanData>.Enumerator enumerator = clans.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                ClanData current = enumerator.Current;
                ClanScrollerEntry addon = UnityEngine.Object.Instantiate<ClanScrollerEntry>(this.scrollerPrefab);
                // Rows created here always allow joining (true) and never show a rank (false).
                addon.Initialise(current, this.infoPopupInstance, this.joinClanFunc, true, false);
                addon.gameObject.transform.position = Vector3.zero;
                addon.gameObject.transform.SetParent(this.contentHolder);
                // SetParent keeps the world transform by default, so the local scale is reset to
                // one after parenting.
                addon.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Commands arrive as strings from the UI. Any value other than "search" or "close" is ignored.
    /// </summary>
    public void OnButtonPress(string cmd)
    {
        if (cmd == "search")
        {
            this.SearchForClan();
        }
        else
        {
            if (!(cmd == "close"))
                return;
            this.Close();
        }
    }

    private void SearchForClan()
    {
        string str = this.clanSearchField.text;
        bool flag = false;
        // The pattern matches any character outside ASCII letters, digits, space and Ä Ö Ü ä ö ü.
        // So "Clan 42" is legal and "Clan#42" is not.
        if (!Regex.IsMatch(str,"[^a-zA-Z0-9ÄÖÜäöü ]"))
        {
            Debug.Log((object) "LEGAL NAME");
            flag = true;
        }
        else
            Debug.Log((object) "ILLEGAL CHAR");
        // Empty text also passes and is sent as is, so the backend receives the raw field text.
        if (str.Length == 0 || flag)
        {
            BackendManager backendManager = GlobalAppData.instance.GetBackendManager();
            backendManager.SearchClans(this.clanSearchField.text, new Action<List<ClanData>>(this.SearchCallback));
        }
        else
        {
            PopupData popupData = new PopupData()
            {
                headerText = "ERROR",
                bodyText = "Illegal characters in the clan search field, please try again",
                bCancel = false,
                callback = (Action<bool>) null
            };
            // The error popup is shown only when the global app data instance exists.
            if (!((UnityEngine.Object) GlobalAppData.instance != (UnityEngine.Object) null))
                return;
            GlobalAppData.instance.ShowPopup(popupData);
        }
    }

    private void SearchCallback(List<ClanData> results)
    {
        // Search results replace all rows that are currently shown.
        this.PopulateScroller(results);
    }

    private void Close()
    {
        this.gameObject.SetActive(false);
    }
}
