/*
 * For ghost entities only, sets the animator's "tier" parameter to NukeLevel and scales the
 * indicator uniformly to the spell's area-effect radius. Real entities are left untouched.
 */
using UnityEngine;
using Warzone.Systems;

public class EntityViewBehaviour_NukeGhostView : EntityBehaviourBase<EntityView>
{
	public Animator MainAnimator;
	public int NukeLevel;
	public GameObject Indicator;

	public override string BehaviourId {
		get {
			return "NukeGhostView";
		}
	}

	protected override void Setup(EntityModel model, EntityView behaviourHandler)
	{
		base.Setup(model, behaviourHandler);

		if(!Model.IsGhost) { return; }

		MainAnimator.SetInteger("tier",NukeLevel);
		var rad = Model.EntityConfig.SpellConfig.WeaponEffectDefinition.AreaEffectRadius;
		Indicator.transform.localScale = new Vector3(rad,rad,rad);
	}
}
