/*
 * Pushes a chosen Entity by adding Direction as a force to its Rigidbody2D, and can first give it
 * a permanent stun modifier. The rigidbody is looked up lazily and fetched again whenever
 * TargetEntity is reassigned.
 */
using UnityEngine;

public class GravitonTest : MonoBehaviour {
	public Entity TargetEntity;

	public Vector2 Direction;

	public bool StunOnPush;

	private Rigidbody2D _targetEntitiesRigidbody;

	bool TargetChanged{
		get{
			// This runs only when a rigidbody is already cached, because the null check in
			// TargetEntitiesRigidbody short-circuits first.
			return (_targetEntitiesRigidbody.GetComponent<Entity> () != TargetEntity);
		}
	}
	Rigidbody2D TargetEntitiesRigidbody{
		get{
			if (_targetEntitiesRigidbody == null || TargetChanged) {
				_targetEntitiesRigidbody = TargetEntity.GetComponent<Rigidbody2D>();
			}
			return _targetEntitiesRigidbody;
		}
	}

#region Public methods

	public void PushEntity () {
		if (TargetEntity == null) {
			return;
		}
		if (StunOnPush) {
			TargetEntity.Model.AddStatMod (StatModDefinition.GetPermamentModWithName ("Stun", 1f, StatModInfluenceType.Additional), OriginDefinition.GetStandardUndefinedOrigin ());
		}

		TargetEntitiesRigidbody.AddForce (Direction);
	}
	#endregion

}
