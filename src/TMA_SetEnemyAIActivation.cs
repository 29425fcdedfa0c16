/*
 * Tutorial action that turns Player2's AI on or off using the bool read from serialized field 0.
 */
using UnityEngine;

public class TMA_SetEnemyAIActivation : TutorialMatchActionBase
{
	public bool NewActivation_b { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		NewActivation_b = mapping.GetBoolAt(0);
	}

	public override void Activate()
	{
		base.Activate();

		Level.Instance.Player2.AI.Enabled = NewActivation_b;
		MarkActionAsFinished();
	}
}
