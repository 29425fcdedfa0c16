using UnityEngine;
using TrueSync;


public class TransformMoveTest : TrueSyncBehaviour {
	/// <summary>
	/// Move and rotation rates per second, scaled by the synced delta time in fixed point.
	/// </summary>
	public TSVector2 Direction; //Needs to be FP so that it doesn't get clamped
	public FP rotation;

	public override void OnSyncedStart(){
		Debug.Log ("Started on " + gameObject.name);

		TSCircleCollider2D collider = GetComponent<TSCircleCollider2D> ();

		if (collider != null) {
		}
	}

	public override void OnSyncedUpdate(){
		tsTransform2D.Translate (Direction * TrueSyncManager.DeltaTime);
		tsTransform2D.Rotate (rotation * TrueSyncManager.DeltaTime);
	}
}
