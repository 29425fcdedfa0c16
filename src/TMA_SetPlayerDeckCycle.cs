/*
 * Tutorial action that collects up to eight card Ids from its serialized fields and passes them,
 * in slot order, to PlayerCardsHandler.SetSpecificPlayerDeckCycle, then finishes immediately.
 */
using UnityEngine;
using System.Collections.Generic;

public class TMA_SetPlayerDeckCycle : TutorialMatchActionBase
{
    #region Properties

    public string CardIdAtPos0
    {
        get;
        set;
    }

    public string CardIdAtPos1
    {
        get;
        set;
    }

    public string CardIdAtPos2
    {
        get;
        set;
    }

    public string CardIdAtPos3
    {
        get;
        set;
    }

    public string CardIdAtPos4
    {
        get;
        set;
    }

    public string CardIdAtPos5
    {
        get;
        set;
    }

    public string CardIdAtPos6
    {
        get;
        set;
    }

    public string CardIdAtPos7
    {
        get;
        set;
    }

    #endregion

    #region Override Methods

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        // Fields 0 to 7 are read as strings, so the mapping must hold at least eight elements.
        CardIdAtPos0 = mapping.GetStringAt(0);
        CardIdAtPos1 = mapping.GetStringAt(1);
        CardIdAtPos2 = mapping.GetStringAt(2);
        CardIdAtPos3 = mapping.GetStringAt(3);
        CardIdAtPos4 = mapping.GetStringAt(4);
        CardIdAtPos5 = mapping.GetStringAt(5);
        CardIdAtPos6 = mapping.GetStringAt(6);
        CardIdAtPos7 = mapping.GetStringAt(7);
    }

    public override void Activate()
    {
        // Empty Ids are dropped and the rest keep their slot order; for example, A, empty, B, then
        // five empties give [A, B], so the list has no gaps.
        List<string> cardIds = new List<string>();
        // Only string.Empty counts as a gap; a null Id is not equal to it, so it is added.
        if (CardIdAtPos0 != string.Empty)
        {
            cardIds.Add(CardIdAtPos0);
        }

        if (CardIdAtPos1 != string.Empty)
        {
            cardIds.Add(CardIdAtPos1);
        }

        if (CardIdAtPos2 != string.Empty)
        {
            cardIds.Add(CardIdAtPos2);
        }

        if (CardIdAtPos3 != string.Empty)
        {
            cardIds.Add(CardIdAtPos3);
        }

        if (CardIdAtPos4 != string.Empty)
        {
            cardIds.Add(CardIdAtPos4);
        }

        if (CardIdAtPos5 != string.Empty)
        {
            cardIds.Add(CardIdAtPos5);
        }

        if (CardIdAtPos6 != string.Empty)
        {
            cardIds.Add(CardIdAtPos6);
        }
        if (CardIdAtPos7 != string.Empty)
        {
            cardIds.Add(CardIdAtPos7);
        }

        // The compacted list is passed whole; if all eight Ids are empty, an empty list is passed.
        PlayerCardsHandler.Instance.SetSpecificPlayerDeckCycle(cardIds);
        MarkActionAsFinished();
    }

    #endregion
}
