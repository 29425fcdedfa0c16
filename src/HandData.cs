/*
 * Holds a hand's string IDs for a general, a special unit and a list of units, with a copy
 * constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class HandData
{
    public string generalID;
    public string specialUnitID;
    public List<string> unitIDs;

    public HandData()
    {

    }

    public HandData(HandData previous)
    {
        generalID = previous.generalID;
        specialUnitID = previous.specialUnitID;

        // A new list keeps later edits to this copy's units from changing the previous hand's
        // list; a null list in previous throws here.
        unitIDs = new List<string>();
        foreach (string unit in previous.unitIDs)
        {
            unitIDs.Add(unit);
        }
    }
}
