/*
 * Each frame, moves this object to the followed object's x and y, with z fixed at TargetHeight
 * plus one, and does nothing while no target is set.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{

#region methods

    /// <summary>
    /// With a target at (3, 4, 0) and targetHeight 2, Update places this object at (3, 4, 3).
    /// </summary>
    public void SetupForNewTarget(GameObject newTarget, float targetHeight)
    {
        CurrentlyFollowingObject = newTarget;
        TargetHeight = targetHeight;
    }

    void Update()
    {
        if (CurrentlyFollowingObject != null)
        {
            Vector3 newPos = new Vector3(CurrentlyFollowingObject.transform.position.x, CurrentlyFollowingObject.transform.position.y, TargetHeight + 1);
            gameObject.transform.position = newPos;
        }
    }

    #endregion

#region vars

    public GameObject CurrentlyFollowingObject;
    private float TargetHeight;

#endregion
}
