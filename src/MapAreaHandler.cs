using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gathers the MapAreaElements below it: tells which areas an entity stands in, lists the entities
/// in given areas, and passes on each element's entered event.
/// </summary>
public class MapAreaHandler : MonoBehaviour
{
    public static MapAreaHandler Instance { get; private set; }

    public event Action<Entity, AreaPosition> OnEntityEnteredArea = delegate { };

    private List<MapAreaElement> Elements = new List<MapAreaElement>();

    void Awake()
    {
        Instance = this;
        Elements = new List<MapAreaElement>(GetComponentsInChildren<MapAreaElement>());
        foreach (MapAreaElement element in Elements)
        {
            element.OnEntityEnteredArea += HandleEntityEnteredArea;
        }
    }

    void OnDestroy()
    {
        foreach (MapAreaElement element in Elements)
        {
            if (element != null)
            {
                element.OnEntityEnteredArea -= HandleEntityEnteredArea;
            }
        }
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void HandleEntityEnteredArea(Entity entity, AreaPosition areaPosition)
    {
        OnEntityEnteredArea(entity, areaPosition);
    }

    /// <summary>
    /// Every area the entity is in, combined; None when it is in none.
    /// </summary>
    public AreaPosition GetAreaPositionOfEntity(Entity entity)
    {
        AreaPosition position = AreaPosition.None;
        foreach (MapAreaElement element in Elements)
        {
            if (element.EntitiesInArea.Contains(entity))
            {
                position |= element.AreaPosition;
            }
        }
        return position;
    }

    /// <summary>
    /// Each entity once, from every area that shares a flag with the given position.
    /// </summary>
    public List<Entity> GetEntitiesInAreaPos(AreaPosition position)
    {
        List<Entity> entities = new List<Entity>();
        foreach (MapAreaElement element in Elements)
        {
            if ((element.AreaPosition & position) == AreaPosition.None)
            {
                continue;
            }
            foreach (Entity entity in element.EntitiesInArea)
            {
                if (!entities.Contains(entity))
                {
                    entities.Add(entity);
                }
            }
        }
        return entities;
    }
}
