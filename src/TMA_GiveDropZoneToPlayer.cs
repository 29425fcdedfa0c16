/*
 * Tutorial action that lets Player1 drop into the drop zone whose GameObject name matches the
 * serialized id.
 */
using System;
using System.Linq;
using UnityEngine;

public class TMA_GiveDropZoneToPlayer : TutorialMatchActionBase
{
	public string DropZoneId_s { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		DropZoneId_s = mapping.GetStringAt(0);
	}

	public override void Activate()
	{
		base.Activate();

		DropZoneHandler.Instance.DropZones.ForEach(x =>
		{
			// Zones without an allowed-player list are skipped, and the Contains check keeps
			// Player1 from being added twice on repeated activation.
			if(x.PlayersAllowedToDrop != null && x.gameObject.name == DropZoneId_s)
			{
				if(x.PlayersAllowedToDrop.Contains(PlayerSlot.Player1) == false)
				{
					x.PlayersAllowedToDrop.Add(PlayerSlot.Player1);
				}
			}
		});

		MarkActionAsFinished();
	}
}
