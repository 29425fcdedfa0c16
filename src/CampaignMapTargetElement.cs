/*
 * Shows a campaign map marker whose look is picked by turning on one of several inspector-mapped
 * child objects, one per activation state, plus a selection sprite that is switched on and off
 * separately.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CampaignMapTargetElement : MonoBehaviour
{
    
    //Target sprite related
	public SpriteRenderer SpriteSelected;

	public enum ActivationState {
		CurrentTarget,
		Finished,
		Hidden
	}
    
	[Serializable]
	public class ActivationEffectMapping {
		public ActivationState ActivationState;
		public GameObject Object;
	}

	public List<ActivationEffectMapping> ActivationMapping;

    public void Initialise(missionData data)
    {
    }

	public void SetActivationState(ActivationState activationState) {
		// Find takes the first mapping for the state; if there is none, the error is logged and
		// the objects already shown stay as they are.
		ActivationEffectMapping proposedState = ActivationMapping.Find (x => x.ActivationState == activationState);
		if (proposedState == null) {
			Debug.LogError ("CampaignMapTargetElement: No mapping for activation state set: " + activationState);
			return;
		}
		// Every mapped object is turned off first, so only the chosen one stays visible.
		ActivationMapping.ForEach (x => x.Object.SetActive (false));
		proposedState.Object.gameObject.SetActive (true);
	}

    public void SetSelectionState(bool newState)
    {
        SpriteSelected.gameObject.SetActive(newState);
    }
}
