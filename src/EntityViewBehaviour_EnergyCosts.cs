/*
 * Registers as the "EnergyCosts" entity view behaviour and routes the entity-dropped callback to
 * its CreateEnergyCostsElement step.
 */
using UnityEngine;

public class EntityViewBehaviour_EnergyCosts : EntityBehaviourBase<EntityView>
{
	#region Properties
	public override string BehaviourId
	{
		get { return "EnergyCosts"; }
	}
	#endregion

	#region Functional
    private void CreateEnergyCostsElement ()
    {
    }
    #endregion

    #region Callbacks
    protected override void HandleEntityDropped()
    {
        CreateEnergyCostsElement();
    }
    #endregion

    #region Destruction
    protected override void OnDestroyBehaviour()
    {
        
    }
    #endregion
}
