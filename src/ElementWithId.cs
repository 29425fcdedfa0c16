/*
 * Base for Id-tagged wrappers that expose one Unity object through type-agnostic get, set and type
 * queries.
 */
using UnityEngine;
using System;

public abstract class ElementWithId
{
    public string Id;

    public abstract UnityEngine.Object GetObjectValue();

    public abstract Type GetObjectType();

    public abstract void SetObjectValue(UnityEngine.Object objRef);
}
