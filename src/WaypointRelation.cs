/*
 * A Waypoint hides its direct child objects when it starts. WaypointRelation is a serializable
 * record linking a start waypoint to a target waypoint with a distance.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour{
	void Start(){
		foreach (Transform child in transform) {
			child.gameObject.SetActive (false);
		}
	}
}

[System.Serializable]
public class WaypointRelation
{
	public Waypoint StartingWaypoint;
	public Waypoint TargetWaypoint;
	public float Distance;

	public WaypointRelation (Waypoint start, Waypoint target, float distance){
		StartingWaypoint = start;
		TargetWaypoint = target;
		Distance = distance;
	}
}
