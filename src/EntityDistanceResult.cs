/*
 * Pairs an entity with its squared distance, which avoids a square root when comparing.
 */
using UnityEngine;

public struct EntityDistanceResult
{
    public Entity Entity;
    public float SqrDistToEntity;
}
