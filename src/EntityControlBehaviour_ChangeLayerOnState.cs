/*
 * Moves the entity to the physics layer mapped to each new action state, and keeps the "Hidden"
 * flag in the model's GenericData true exactly when that layer's name is "Hidden". The level is
 * notified only when the flag actually flips.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so entries can be edited in the inspector list.
/// </summary>
[System.Serializable]
public class StateToLayerMapping
{
    public EntityActionState State;
    public string LayerName;
}

public class EntityControlBehaviour_ChangeLayerOnState : EntityBehaviourBase<EntityController>
{
    public override string BehaviourId { get { return "ChangeLayerOnState"; } }


    public List<StateToLayerMapping> LayerChangesPerState;


    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        Model.OnCurrentActionStateChanged += HandleModelChangedState;
    }

    private void HandleModelChangedState(EntityActionState newState)
    {
        if (LayerChangesPerState == null || LayerChangesPerState.Count == 0)
            return;

        // The first matching entry wins, and a state without an entry leaves the layer unchanged.
        var foundMapping = LayerChangesPerState.Find(x => x.State == newState);
        if (foundMapping != null)
        {
            // LayerName has to be a layer defined in the project for NameToLayer to resolve it.
            Model.OwnEntity.gameObject.layer = LayerMask.NameToLayer(foundMapping.LayerName);
            var hiddenState = foundMapping.LayerName == "Hidden";
            var oldHiddenState = Model.GenericData.GetBool("Hidden");
            Model.GenericData.SetBool("Hidden", hiddenState);

            // For example, moving from "Hidden" to "Default" flips the flag from true to false and
            // fires the event, while moving between two non-Hidden layers fires nothing.
            if (oldHiddenState != hiddenState)
                Level.Instance.FireEntityHiddenStateChanged(Model.OwnEntity);
        }
    }

    protected override void HandleUnitDesroyed(Entity obj)
    {
        // Unsubscribes when the unit is destroyed rather than in OnDestroyBehaviour.
        Model.OnCurrentActionStateChanged -= HandleModelChangedState;
    }
}
