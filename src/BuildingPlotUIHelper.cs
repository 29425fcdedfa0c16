/*
 * Maps each plot index to the position of its floating label, so harvest effects can start where
 * the label sits. Floating labels register their position once, and the first registration for an
 * index stays until ClearRegisteredElements runs. Collecting for a plot fails with a logged error
 * unless that plot has been registered. Collecting sends the harvest request and, on success,
 * opens any lucky box and starts the resource-increase effect.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BuildingPlotUIHelper
{
    static Dictionary<int, Vector3> FarmFloatingElementPositions;

    public static void RegisterFarmFloatingElementForPlotIndex(BuildingPlotFloatingUI floatyUIElement, int plotIndex)
    {
        if(FarmFloatingElementPositions == null)
        {
            FarmFloatingElementPositions = new Dictionary<int, Vector3>();
        }

        // The first registration wins; later ones for the same index are ignored until the
        // registry is cleared.
        if (!FarmFloatingElementPositions.ContainsKey(plotIndex))
        {
            FarmFloatingElementPositions.Add(plotIndex, floatyUIElement.transform.position);
        }
    }

    // Here farm data is not NULL
    public static void CollectResourcesForPlotId(ClanFarmData farmData, int plotIndex)
    {
        if (FarmFloatingElementPositions == null || !FarmFloatingElementPositions.ContainsKey(plotIndex))
        {
            Debug.LogError("BuildingPlotUIHelper: Unregistered FarmFloatyElement for plotindex: " + plotIndex);
            return;
        }

        // Amount and position are captured before the request, so the effect shows the amount at
        // click time.
        int amount = farmData.GetCurrentAmount();
        Vector3 elementPosition = FarmFloatingElementPositions[plotIndex];

        BackendManager.Instance.HarvestClanFarm(farmData.farmID, (errorCode,lbData) =>
        {
            if (errorCode == BackendErrorCode.S_OK)
            {
                // The city view was left while the request was pending.
                if (ClanCityUIHandler.instance == null)
                {
                    return;
                }
                // A lucky box opens only when the response carries one; the resource effect plays
                // either way.
                if (lbData != null)
                {
                    ClanCityUIHandler.instance.OpenLuckyBox(lbData);
                }
                // Show corresponding flying resource icon 
                ClanCityUIHandler.instance.HandleResourceIncrease(farmData.farmType, amount, elementPosition);
            }
            else
            {
                Debug.LogError("[SSLog] HarvestClanFarm failed:" + errorCode);
            }
        });
    }

    /// <summary>
    /// Empties the registry but keeps the dictionary, so the next registration refills it.
    /// </summary>
    public static void ClearRegisteredElements()
    {
        if (FarmFloatingElementPositions != null)
        {
            FarmFloatingElementPositions.Clear();
        }
    }
}
