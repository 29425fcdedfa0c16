/*
 * On Awake, turns off this GameObject if another object of TrackedObject's type exists.
 */
using UnityEngine;
public class DeactivateIfDuplicateExists : MonoBehaviour {

    public MonoBehaviour TrackedObject;

    public void Awake()
    {
        // Must run after TrackedObject is assigned, or GetType throws; FindObjectsOfType returns
        // only active, loaded objects.
        var objects = Object.FindObjectsOfType(TrackedObject.GetType());
        foreach (var obj in objects)
        {
            if (obj != TrackedObject)
            {
                // This fires once for each other match, but the outcome is the same.
                gameObject.SetActive(false);
            }
        }
    }
}
