/*
 * Base for tutorial match actions: Initialize stores the controller and reads the fields, Activate
 * runs the effect, and MarkActionAsFinished sets the Finished flag.
 */
using UnityEngine;

[System.Serializable]
public class TutorialMatchActionBase
{
    public TutorialMatchActionType Type;
    public bool Finished;
    protected TutorialMatchController Controller;

    public virtual void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        Controller = controller;
    }

    public virtual void Activate()
    {
    }

    public void MarkActionAsFinished()
    {
        Finished = true;
    }

    protected PlayerSlot GetPlayerSlotForIndex(int slotIndex)
    {
        // Index 0 gives BottomPlayer; every other value gives TopPlayer.
        return slotIndex == 0 ? PlayerSlot.BottomPlayer : PlayerSlot.TopPlayer;
    }
}
