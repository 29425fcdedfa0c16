/*
 * Drives the shield's view. Setup shows the mesh only for non-ghost entities and always shows the
 * range indicator. Dropping the entity reveals the mesh, hides the indicator and passes the
 * owner's player number to the main animator.
 */
using System.Collections.Generic;
using UnityEngine;
using Warzone;

public class EntityViewBehaviour_ShieldView : EntityBehaviourBase<EntityView>
{
    public List<Animator> Animators;

    public GameObject MeshRoot;
    public GameObject RangeIndicator;

    public override string BehaviourId
    {
        get
        {
            return "ShieldView";
        }
    }

    /// <summary>
    /// The first Animators entry is used as the main animator, so the list needs at least one
    /// element by the time the entity is dropped.
    /// </summary>
    private Animator ShieldMainAnimator
    {
        get
        {
            return Animators[0];
        }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        bool enableMeshRoot = !Model.IsGhost; 
        MeshRoot.gameObject.SetActive(enableMeshRoot);
        RangeIndicator.gameObject.SetActive(true);
    }


    protected override void HandleEntityDropped()
    {
        MeshRoot.gameObject.SetActive(true);
        RangeIndicator.gameObject.SetActive(false);
        ShieldMainAnimator.SetInteger("player", Player.GetPlayerIntForSlot(Model.PlayerSlotBelongingTo));
    }
}
