/*
 * Gathers every EntityBehaviourBase<T> component on the same GameObject, initializes each one with
 * the model and handler, and indexes them by BehaviourId, so several behaviours may share one id.
 * Callers then toggle, query or tick them by id. SetupBehaviours must run before any lookup,
 * because the dictionary is only created there; UpdateBehaviours alone returns early while it is
 * still null.
 */
using System.Collections.Generic;
using UnityEngine;
using Warzone.Helper;
using Photon;

/// <summary>
/// Generic base class for a modularbehaviour. Behaviours dependent must be set up and initialized.
/// </summary>
public class ModularBehaviour<T> : PunBehaviour where T : PunBehaviour
{
	private string LOG_TAG = "ModularBehaviour" + typeof(T);

    private Dictionary<string, List<IEntityBehaviour<T>>> BehavioursPerId;

    protected virtual void SetupBehaviours(EntityModel model, T handler)
    {
        EntityBehaviourBase<T>[] behaviours = gameObject.GetComponents<EntityBehaviourBase<T>>();
        BehavioursPerId = new Dictionary<string, List<IEntityBehaviour<T>>>();

        foreach (EntityBehaviourBase<T> eb in behaviours)
        {
          IEntityBehaviour<T> behaviourCode = eb;
            // Initialize runs before SetEnabled, so each behaviour has its model and handler
            // before its starting enabled state is applied.
            behaviourCode.Initialize(model, handler);
            AddBehaviour(eb);
            behaviourCode.SetEnabled(behaviourCode.EnabledStartStatus);
        }
    }

    private void AddBehaviour(IEntityBehaviour<T> behaviour)
    {
        // A repeated id is appended to the existing list rather than replacing it.
        if (!BehavioursPerId.ContainsKey(behaviour.BehaviourId))
        {
            BehavioursPerId[behaviour.BehaviourId] = new List<IEntityBehaviour<T>>();
        }

        BehavioursPerId[behaviour.BehaviourId].Add(behaviour);
    }

    public void SetBehaviourActivation(string behaviourId, bool newActivationState)
    {
		List<IEntityBehaviour<T>> resultList = GetAllBehaviourById(behaviourId);
		// An unknown id logs an error and leaves every behaviour untouched.
		if (resultList == null || resultList.Count == 0)
		{
			Debug.LogError(LOG_TAG + ": Failed setting EntityBehaviour-activation for id: " + behaviourId + ". Id could not be found.");
			return;
		}
		foreach(var r in resultList)
		{
			r.SetEnabled(newActivationState);
		}
    }

    public IEntityBehaviour<T> GetSingleBehaviourById(string id)
    {
        // Returns the first behaviour that SetupBehaviours added under this id.
        return BehavioursPerId.GetValueOrNull(id)[0];
    }

    public List<IEntityBehaviour<T>> GetAllBehaviourById(string id)
    {
        return BehavioursPerId.GetValueOrNull(id);
    }

	public bool HasBehaviour(string id)
	{
		return BehavioursPerId.ContainsKey(id);
	}

    public void UpdateBehaviours()
    {
      if (BehavioursPerId == null) {
        // The behaviours are not loaded at all. Thus, return.
        return;
      }
			foreach(List<IEntityBehaviour<T>> listOfBehaviour in BehavioursPerId.Values)
			{
				// Ticks each behaviour once per call, grouped by id.
				listOfBehaviour.ForEach(x => x.HandleUpdate());
			}
    }

    public void DeactivateAllBehaviours()
    {
			foreach(List<IEntityBehaviour<T>> listOfBehaviour in BehavioursPerId.Values)
			{
				listOfBehaviour.ForEach(x => x.SetEnabled(false));
			}
    }
}
