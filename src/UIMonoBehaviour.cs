using UnityEngine;

/// <summary>
/// Helper class for easy retrieval of data in UI prefabs
/// </summary>
public class UIMonoBehaviour : MonoBehaviour
{
    protected RectTransform RectTransform { get { return transform as RectTransform; } }
    /// <summary>
    /// Searched on every read, so cache the result in code that reads it often.
    /// </summary>
    protected Canvas ParentCanvas { get { return gameObject.GetComponentInParent<Canvas>(); } }
}
