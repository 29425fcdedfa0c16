/*
 * Tutorial action that queues the step id read from field 0 on the controller and finishes
 * immediately.
 */
using UnityEngine;

public class TMA_GoToNUFStep : TutorialMatchActionBase
{
	public string NextNUFStep_s { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		NextNUFStep_s = mapping.GetStringAt(0);
	}

	public override void Activate()
	{
		Controller.QueueNUFStep(NextNUFStep_s);
		MarkActionAsFinished();
	}
}
