/*
 * Tutorial action that takes the player at slot index 1, reads its AI as an EntireAI, and sets
 * that AI's next card energy target from field 0.
 */
using UnityEngine;

public class TMA_SetAICardEnergyTarget : TutorialMatchActionBase
{
	public int CardEnergyTarget_i { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		CardEnergyTarget_i = mapping.GetIntAt(0);
	}

	public override void Activate()
	{
		base.Activate();

		var player = Level.Instance.GetPlayerForSlot(GetPlayerSlotForIndex(1));
		EntireAI ai = player.AI as EntireAI;
		ai.NextCardEnergyTarget = CardEnergyTarget_i;

		MarkActionAsFinished();
	}
}
