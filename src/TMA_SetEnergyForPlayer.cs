/*
 * Tutorial action that sets one player's energy points to a value from the step's serialized
 * fields, then finishes at once.
 */
using UnityEngine;

public class TMA_SetEnergyForPlayer : TutorialMatchActionBase
{
    #region Properties

    public int PlayerSlot_i
    {
        get;
        set;
    }

    public int EnergyAmount_i
    {
        get;
        set;
    }

    #endregion

    #region Override Methods

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);
        // Field 0 is the slot index and field 1 the energy amount, both truncated from floats.
        PlayerSlot_i = mapping.GetIntAt(0);
        EnergyAmount_i = mapping.GetIntAt(1);
    }

    public override void Activate()
    {
        base.Activate();
        // Index 0 maps to BottomPlayer, and any other value, e.g. 1, maps to TopPlayer.
        PlayerSlot actualSlot = GetPlayerSlotForIndex(PlayerSlot_i);
        Player player = Level.Instance.GetPlayerForSlot(actualSlot);
        player.SetEnergyPoints(EnergyAmount_i);

        MarkActionAsFinished();
    }

    #endregion
}
