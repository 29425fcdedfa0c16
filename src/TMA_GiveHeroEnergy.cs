/*
 * Tutorial action that sets the hero energy of the player resolved from PlayerSlot_i to the amount
 * read from serialized field 0, then finishes.
 */
using UnityEngine;

public class TMA_GiveHeroEnergy : TutorialMatchActionBase
{
	public int EnergyAmount_i { get; set; }
	public int PlayerSlot_i { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		EnergyAmount_i = mapping.GetIntAt(0);
	}

	public override void Activate()
	{
		base.Activate();

		var slot = GetPlayerSlotForIndex(PlayerSlot_i);
		var player = Level.Instance.GetPlayerForSlot(slot);
		player.SetHeroEnergy(EnergyAmount_i);

		MarkActionAsFinished();
	}
}
