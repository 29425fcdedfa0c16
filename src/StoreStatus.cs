/*
 * Store status with a shared Current instance, a date and card purchase counts keyed by string.
 */
using GameSparks.Core;
using GameSparks.Platforms;
using System.Collections.Generic;
using UnityEngine;

public class StoreStatus
{
    public StoreStatus () {}

    public static StoreStatus Current { get; set; }

    public string date { get; set; }

    public Dictionary<string, int> cardPurchases { get; set; }
}
