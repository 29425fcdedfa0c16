/*
 * Sizes a ghost entity's range previews from its spell config: the position marker and trigger
 * circle take the attack range, and the impact marker takes the area effect radius and starts
 * hidden.
 */
using UnityEngine;

public class EntityViewBehaviour_BlackHoleView : EntityBehaviourBase<EntityView>
{
    #region Properties
    public override string BehaviourId
    {
        get { return "BlackHoleView"; }
    }

    public GameObject PositionMarker;
    public GameObject ImpactMarker;

    private float OuterRange;
    private float InnerRange;

    public Triggerable2DColliderRelay ColliderRelay;
    #endregion

    #region Life cycle

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        // Non-ghost entities keep their prefab sizes; only ghosts are configured here.
        if(!Model.IsGhost)
        {
            return;
        }

        OuterRange = Model.EntityConfig.SpellConfig.AttackRange.AsFloat();
        InnerRange = Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;

        PositionMarker.transform.localScale = new Vector3(OuterRange, OuterRange, OuterRange);
        ImpactMarker.transform.localScale = new Vector3(InnerRange, InnerRange, InnerRange);

        // The relay's collider must be a CircleCollider2D, otherwise the cast yields null.
        CircleCollider2D circleColl = ColliderRelay.Collider as CircleCollider2D;
        circleColl.radius = OuterRange;

        ImpactMarker.SetActive(false);
    }
    #endregion
}
