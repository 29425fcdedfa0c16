/*
 * Forwards Unity's trigger enter, stay and exit callbacks on this object as C# events that other
 * components can subscribe to.
 */
using System;
using UnityEngine;

public class TriggerableColliderRelay : MonoBehaviour
{
    /// <summary>
    /// Empty default delegates let the callbacks raise these events without null checks when
    /// nothing has subscribed.
    /// </summary>
    public event Action<Collider> OnTriggerColliderEnter = delegate { };
    public event Action<Collider> OnTriggerColliderStay = delegate { };
    public event Action<Collider> OnTriggerColliderExit = delegate { };

    void OnTriggerEnter(Collider collider)
    {
        this.OnTriggerColliderEnter(collider);
    }

    void OnTriggerStay(Collider collider)
    {
        this.OnTriggerColliderStay(collider);
    }

    void OnTriggerExit(Collider collider)
    {
        this.OnTriggerColliderExit(collider);
    }
}
