/*
 * Tutorial action that switches the playable-card limit and gives PlayerCardsHandler the list of
 * allowed card positions 0 to 4, then finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class TMA_SetLimitUsableCards : TutorialMatchActionBase
{
    #region Properties

    public bool NewLimitCardsState_b
    {
        get;
        set;
    }

    public bool AllowPos0_b
    {
        get;
        set;
    }

    public bool AllowPos1_b
    {
        get;
        set;
    }

    public bool AllowPos2_b
    {
        get;
        set;
    }

    public bool AllowPos3_b
    {
        get;
        set;
    }

    public bool AllowPos4_b
    {
        get;
        set;
    }
    #endregion

    #region Override Methods

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        // Field 0 is the limit switch and fields 1 to 5 are the flags for positions 0 to 4, so six
        // elements are required.
        NewLimitCardsState_b = mapping.GetBoolAt(0);
        AllowPos0_b = mapping.GetBoolAt(1);
        AllowPos1_b = mapping.GetBoolAt(2);
        AllowPos2_b = mapping.GetBoolAt(3);
        AllowPos3_b = mapping.GetBoolAt(4);
        AllowPos4_b = mapping.GetBoolAt(5);
    }

    public override void Activate()
    {
        // Positions are added in ascending order; for example, flags false, true, false, true,
        // false give [1, 3], and all false gives an empty list.
        List<int> posList = new List<int>();
        if (AllowPos0_b)
        {
            posList.Add(0);
        }

        if (AllowPos1_b)
        {
            posList.Add(1);
        }

        if (AllowPos2_b)
        {
            posList.Add(2);
        }

        if (AllowPos3_b)
        {
            posList.Add(3);
        }

        if (AllowPos4_b)
        {
            posList.Add(4);
        }
        // The list is passed even when the limit switch is false.
        PlayerCardsHandler.Instance.SetLimitPlayableCards(NewLimitCardsState_b, posList);

        MarkActionAsFinished();
    }

    #endregion
}
