/*
 * Tutorial action that reads a position, a player slot index and an entity id from serialized
 * fields 0 to 3. On activation it spawns that entity for the resolved player and finishes at once.
 */
using UnityEngine;

public class TMA_CreateUnitForPlayer : TutorialMatchActionBase
{
	public int PosX_i { get; set; }
	public int PosY_i { get; set; }
	public int PlayerSlot_i { get; set; }
	public string EntityId_s { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		PosX_i = mapping.GetIntAt(0);
		PosY_i = mapping.GetIntAt(1);
		PlayerSlot_i = mapping.GetIntAt(2);
		EntityId_s = mapping.GetStringAt(3);
	}

	public override void Activate()
	{
		base.Activate();

		var player = GetPlayerSlotForIndex(PlayerSlot_i);

		Level.Instance.AddEntitiesForPlayerAtPos(
			EntityId_s,
			player,
			new Vector2(PosX_i, PosY_i),
			1,
			true,
			-1,
			-1,
			false,
			-1,
			true,
			false);

		MarkActionAsFinished();
	}
}
