/*
 * Wraps a DataCollection in a Unity component. Each write (set, set-to-highest, merge, increment)
 * goes to the collection and then raises OnDataChanged. Collection is never assigned here, so a
 * derived class must set it before any call.
 */
using GameSparks.Core;
using System;
using UnityEngine;

public class DataCollectorHandlerBase : MonoBehaviour, IDataCollectorHandler
{
    protected DataCollection Collection;
    /// <summary>
    /// The empty delegate lets OnDataChanged be raised even when nothing has subscribed.
    /// </summary>
    public event Action OnDataChanged = delegate { };

    public DataCollectorHandlerBase() { }

    public virtual void Initialise()
    {
        // Each call adds the hook again, so calling Initialise twice runs HandleOwnDataChanged
        // twice per change.
        OnDataChanged += HandleOwnDataChanged;
    }

    protected virtual void InitialiseFinished()
    {
        OnDataChanged();
    }

    protected virtual object GetDefaultValueForEntry(string key)
    {
        return Collection.GetDefaultValueForEntry(key);

    }
    public virtual void SetToHighestValue(string key, object compareValue)
    {
        Collection.SetToHighestValue(key, compareValue);
        OnDataChanged();
    }
    public virtual void SetValueForElement(string key, object value)
    {
        Collection.SetField(key, value);
        OnDataChanged();
    }
    public virtual void MergeDataIntoCollection(DataCollection dataCollection)
    {
        Collection.MergeCollections(dataCollection);
        OnDataChanged();
    }

    /// <summary>
    /// Reads do not raise OnDataChanged.
    /// </summary>
    public  T GetValueForEntry<T>(string elementName)
    {
        return Collection.GetFieldValue<T>(elementName);
    }

    public virtual void IncrementValueOfEntry(string elementName)
    {
        Collection.IncrementEntryValue(elementName);
        OnDataChanged();
    }
    protected void FireOnDataChanged()
    {
        OnDataChanged();
    }

    protected virtual void HandleOwnDataChanged() { }
}
