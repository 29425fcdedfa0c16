/*
 * Tutorial action that reads gain and loose speeds from fields 0 and 1 and applies them to each
 * conquerable entity in play.
 */
using UnityEngine;

public class TMA_SetConquerSpeed : TutorialMatchActionBase
{
	public float ConquerGainSpeed_f { get; set; }
	public float ConquerLooseSpeed_f { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		ConquerGainSpeed_f = mapping.GetFloatAt(0);
		ConquerLooseSpeed_f = mapping.GetFloatAt(1);
	}

	public override void Activate()
	{
		base.Activate();

		// Only entities already in EntitiesInPlay are changed; entities spawned afterwards are not
		// touched by this action.
		Level.Instance.EntitiesInPlay.ForEach(x =>
		{
			// Entities flagged IsConquerable in their generic data get the speeds set on their
			// Conquerable behaviour.
			if(x.Model.GenericData.GetBool("IsConquerable"))
			{
				EntityControlBehaviour_Conquerable conquerable = x.Controller.GetSingleBehaviourById("Conquerable") as EntityControlBehaviour_Conquerable;
				conquerable.GainSpeed = ConquerGainSpeed_f;
				conquerable.LooseSpeed = ConquerLooseSpeed_f;
			}
		});

		MarkActionAsFinished();
	}
}
