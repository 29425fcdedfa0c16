using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Relays the 2D trigger events of the collider on its object, and keeps the list of entities
/// inside it. An entity is tracked when its collider enters and EntityTrackingTestDelegate (if
/// set) accepts it; the test runs on entering only. It is dropped when its collider leaves.
/// </summary>
public class Triggerable2DColliderRelay : MonoBehaviour
{
    public event Action<Collider2D> OnTrigger2DColliderEnter = delegate { };
    public event Action<Collider2D> OnTrigger2DColliderExit = delegate { };
    public event Action<Entity> OnEntityAddedToTrackList = delegate { };
    public event Action<Entity> OnEntityRemovedFromTrackList = delegate { };

    public Func<Entity, bool> EntityTrackingTestDelegate;

    private Collider2D _collider;
    private readonly List<Entity> _trackedEntities = new List<Entity>();

    public List<Entity> TrackedEntities
    {
        get { return _trackedEntities; }
    }

    public Collider2D Collider
    {
        get
        {
            if (_collider == null)
            {
                _collider = GetComponent<Collider2D>();
            }
            return _collider;
        }
    }

    /// <summary>
    /// Needs a CircleCollider2D on the object.
    /// </summary>
    public void SetRadius(float radius)
    {
        (Collider as CircleCollider2D).radius = radius;
    }

    public void SetColliderEnabled(bool isEnabled)
    {
        Collider.enabled = isEnabled;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        OnTrigger2DColliderEnter(other);

        Entity entity = other.GetComponent<Entity>();
        if (entity == null || _trackedEntities.Contains(entity))
        {
            return;
        }
        if (EntityTrackingTestDelegate != null && !EntityTrackingTestDelegate(entity))
        {
            return;
        }
        _trackedEntities.Add(entity);
        OnEntityAddedToTrackList(entity);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        OnTrigger2DColliderExit(other);

        // Compared by reference: an entity whose collider leaves because it was destroyed must
        // still be dropped.
        Entity entity = other.GetComponent<Entity>();
        if (!ReferenceEquals(entity, null) && _trackedEntities.Remove(entity))
        {
            OnEntityRemovedFromTrackList(entity);
        }
    }
}
