/*
 * When the action state changes to StateToGainWeight, freezes all of the entity's Rigidbody2D
 * constraints and sets steadfast. On StateToLooseWeight, it clears the constraints and unsets
 * steadfast. Any other state leaves both as they are, and the state listener is removed when the
 * unit is destroyed.
 */
using UnityEngine;
using Warzone;

public class EntityControlBehaviour_GainWeightInState : EntityBehaviourBase<EntityController> {

    public EntityActionState StateToGainWeight;
    public EntityActionState StateToLooseWeight;
    public int WeightToGain;
    private Rigidbody2D EntityRigidbody;

    public override string BehaviourId
    {
        get
        {
            return "GainWeight";
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        // The Rigidbody2D is looked up once here and reused on every state change.
        EntityRigidbody = Model.OwnEntity.GetComponent<Rigidbody2D>();
        Model.OnCurrentActionStateChanged += HandleStateChange;
    }

    private void HandleStateChange(EntityActionState newState)
    {
        // If both fields hold the same state, gaining weight wins because it is checked first.
        if (newState == StateToGainWeight)
        {
            GainWeight();
            Model.steadfast = true;
        }
        else if (newState == StateToLooseWeight) {
            LooseWeight();
            Model.steadfast = false;
        }
    }

    private void GainWeight()
    {
        EntityRigidbody.constraints = RigidbodyConstraints2D.FreezeAll;
    }
 
    private void LooseWeight()
    {
        EntityRigidbody.constraints = RigidbodyConstraints2D.None;
    }
    protected override void HandleUnitDesroyed(Entity obj)
    {
        Model.OnCurrentActionStateChanged -= HandleStateChange;
    }
}
