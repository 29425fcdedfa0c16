/*
 * Base pooled component that supplies a pool id, a release callback and a resettable state. It
 * forwards Unity's Update to an overridable hook so subclasses add per-frame logic without
 * declaring Update.
 */
using System;
using UnityEngine;

public class PoolableObject : MonoBehaviour, IPoolable
{
    private Action ResetDelegate;
    
    public string _poolId;
    public PoolableObject()
    {
        _poolId = Guid.NewGuid().ToString();
    }

    public Action<IPoolable> OnRelease { get; set; }

    public virtual string PoolId
    {
        get
        {
            return _poolId;
        }
    }

    private void Update()
    {
        UpdatePoolableObject();
    }

    protected virtual void UpdatePoolableObject()
    {
    }

    public void FireOnRelease()
    {
        OnRelease?.Invoke(this);
    }

    public virtual void Reset()
    {
        ResetDelegate?.Invoke();
    }

    public GameObject GetRootObject()
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so callers
        // get null instead of touching a destroyed object.
        if (this == null)
            return null;
        return this.gameObject;
    }
    
    public void RegisterResetDelegate(Action resetDel)
    {
        // Replaces any earlier delegate rather than adding to it.
        ResetDelegate = resetDel;
    }
}
