using System;
using UnityEngine;

/// <summary>
/// Defines the contract / functionality of a poolable object so the
/// central ObjectPoolController can recycle it when necessary without
/// worrying about its underlying type
/// </summary>
public interface IPoolable
{
    /// <summary>
    /// Gets fired when this IPoolable has been completely released, this can
    /// be used to already request a new item from the ObjectPoolController
    /// </summary>
    Action<IPoolable> OnRelease { get; set; }

    /// <summary>
    /// Gets the unique name / id used to identify this IPoolable in the
    /// central ObjectPool
    /// </summary>
    string PoolId { get; }

    /// <summary>
    /// Gets fired when the item is fully released
    /// </summary>
    void FireOnRelease();

    /// <summary>
    /// Re-sets this IPoolable so it can be re-used
    /// </summary>
    void Reset();

    /// <summary>
    /// Gets the collections of GameObjects that this IPoolable
    /// uses for its representation, in most cases will be a single
    /// GameObject, so that Unity will automatically deactivate all
    /// associated components and children belonging to those
    /// </summary>
    GameObject GetRootObject();
}
