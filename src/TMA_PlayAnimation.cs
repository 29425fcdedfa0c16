/*
 * Tutorial action that fires the Play trigger on the controller animator registered under the id
 * from field 0.
 */
using UnityEngine;

public class TMA_PlayAnimation : TutorialMatchActionBase
{
	public string AnimationId_s { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		AnimationId_s = mapping.GetStringAt(0);
	}

	public override void Activate()
	{
		base.Activate();

		var animator = Controller.Animators.Find(x => x.Id == AnimationId_s).Animator;

		// Both triggers are reset first so that no leftover pending trigger fires alongside Play.
		animator.ResetTrigger("Play");
		animator.ResetTrigger("Stop");
		animator.SetTrigger("Play");
		MarkActionAsFinished();
	}
}
