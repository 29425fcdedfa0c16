using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// Lists owned cards of rarity 0 or 1 that the player can gift to the clan.
/// </summary>
public class ClanCardSelectForGifting : MonoBehaviour
{
    private Action<string> callback;

    [SerializeField]
    Transform cardScrollerContent;
    [SerializeField]
    CardHandler UnitCardPrefab;

    public void Initialise(Action<string> callback)
    {
        this.callback = callback;
        this.PopulateScroller();
    }

    private void PopulateScroller()
    {
        int scrollerChildren = cardScrollerContent.transform.childCount;
        if (scrollerChildren > 0)
        {
            //counting backwards because this scroller is a vertical repeater and will
            //destroy children from the top if we count forwards.
            for (int i = scrollerChildren - 1; i >= 0; i--)
            {
                Destroy(cardScrollerContent.transform.GetChild(i).gameObject);
            }
        }

        CardHandler cardMono;

        // This iterates the global unit list directly, so the picker lists cards in that list's
        // order.
        List<unitData> arrangedCards = GlobalAppData.instance.units;
        foreach (unitData ud in arrangedCards)
        {
            //ignore cards that can never be used in battle.
            if (ud.cost == 0 || !ud.bActive)
            {
                continue;
            }

            //only cards of rarity 0 or 1 that the player owns are listed.
            if (ud.rarity == 0 || ud.rarity == 1)
            {
                if (!GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(ud.uniqueID))
                {
                    continue;
                }
            }
            else
            {
                continue;
            }

            cardMono = Instantiate(UnitCardPrefab);
            cardMono.Initialise(ud, OnCardSelect, false);
            // worldPositionStays false keeps the prefab's local layout under the scroller.
            cardMono.transform.SetParent(cardScrollerContent.gameObject.transform, false);
        }
    }

    /// <summary>
    /// The index from the card is ignored. Only the unit ID goes to the callback, after which the
    /// picker closes.
    /// </summary>
    private void OnCardSelect(unitData data, int index)
    {
        if(callback != null)
        {
            callback(data.uniqueID);
        }
        this.Close();
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
