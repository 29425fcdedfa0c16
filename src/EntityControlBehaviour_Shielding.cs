/*
 * Marks the entity as a shield at setup, tells the level when it is dropped, and turns off its 2D
 * circle collider once the unit is destroyed.
 */
using TrueSync;
using UnityEngine;

public class EntityControlBehaviour_Shielding : EntityBehaviourBase<EntityController>
{

	public override string BehaviourId
	{
		get
		{
			return "Shielding";
		}
	}

	protected override void Setup(EntityModel model, EntityController behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		Model.IsShield = true;
	}

	protected override void HandleEntityDropped(){
		Level.Instance.FireOnShieldPlayed ();
	}

	protected override void HandleUnitDesroyed(Entity obj)
	{
		Model.OwnEntity.GetComponent<CircleCollider2D>().enabled = false;
	}
}
