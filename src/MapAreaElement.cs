/*
 * Reports entities that enter this object's 2D trigger area, tagged with its configured
 * AreaPosition. It relays the enter events of the Triggerable2DColliderRelay on the same object,
 * and ignores colliders that have no Entity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapAreaElement : MonoBehaviour
{
    public AreaPosition AreaPosition;
    public event Action<Entity, AreaPosition> OnEntityEnteredArea = delegate(Entity entity, AreaPosition areaPos) {};
    Triggerable2DColliderRelay _colliderRelay;

    /// <summary>
    /// Fetched lazily from the same GameObject and cached, so EntitiesInArea works even if it is
    /// read before Start runs.
    /// </summary>
    private Triggerable2DColliderRelay ColliderRelay
    {
        get
        {
            if (_colliderRelay == null)
            {
                _colliderRelay = GetComponent<Triggerable2DColliderRelay>();
            }
            return _colliderRelay;
        }
    }

    public List<Entity> EntitiesInArea
    {
        get
        {
            return ColliderRelay.TrackedEntities;
        }
    }

    void Start()
    {
        ColliderRelay.OnTrigger2DColliderEnter += HandleEntityEntered;
    }

    void HandleEntityEntered(Collider2D collider)
    {
        if (collider.GetComponent<Entity>() != null)
        {
            OnEntityEnteredArea(collider.GetComponent<Entity>(), AreaPosition);
        }
    }
}
