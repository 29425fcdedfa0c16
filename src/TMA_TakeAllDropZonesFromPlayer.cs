using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Take all dropzones from player so he can't cheat in tutorial
/// </summary>
public class TMA_TakeAllDropZonesFromPlayer : TutorialMatchActionBase
{
    public override void Activate()
    {
        base.Activate();
        DropZoneHandler.Instance.DropZones.ForEach(x =>
        {
            // Zones with a null allowed-players list are skipped; only Player1 loses drop rights
            // here.
            if (x.PlayersAllowedToDrop != null && x.PlayersAllowedToDrop.Contains(PlayerSlot.Player1))
            {
                x.PlayersAllowedToDrop.Remove(PlayerSlot.Player1);
            }
        });
        // Finishes in the same call as activation.
        MarkActionAsFinished();
    }
}
