/*
 * Tutorial action that removes the active indicator with the id read from field 0; an unknown id
 * simply finishes the action.
 */
using System.Collections.Generic;
using UnityEngine;

public class TMA_RemoveIndicatorWithId : TutorialMatchActionBase
{
	public string IndicatorId_s { get; set; }

	public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
	{
		base.Initialize(controller, mapping);

		IndicatorId_s = mapping.GetStringAt(0);               
	}

	public override void Activate()
	{
		base.Activate();

		if(Controller.CurrentlyActiveIndicators.ContainsKey(IndicatorId_s))
		{
			// The indicator is fetched before its entry is removed from the controller, because
			// the lookup needs that entry.
			var indicatorUsed = Controller.GetActiveIndicatorWithId(IndicatorId_s);
			Controller.RemoveIndicatorInfo(IndicatorId_s);
			indicatorUsed.Remove();
		}

		MarkActionAsFinished();
	}
}
