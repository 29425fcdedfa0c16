/*
 * A string-keyed store of boxed bool, int, float and string values, with typed getters and setters
 * plus increment, keep-the-maximum and merge operations that choose behaviour by the runtime type
 * already stored under a key. Setup must run before any other member, because it creates the
 * dictionary. Each write goes through the generic SetField, which raises OnDataChanged and then
 * OnValueChanged with the key. Merging adds ints and floats and ORs bools, so a per-match
 * collection can be added into a running total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helper class to create collection of data backend compatible. Has a key - value dictionary paradoigm and can be merged with equal structures
/// </summary>
public class DataCollection : IDataCollection
{
    /// <summary>
    /// The runtime type of each boxed value is treated as the entry's type by every
    /// type-dispatching method.
    /// </summary>
    protected Dictionary<string, System.Object> Collection;

    public event Action OnDataChanged = () => { };

    public event Action<string> OnValueChanged = (valueName) => { };



    public DataCollection()
    {
    }

    public List<string> Keys
    {
        get
        {
            // Returns a new list, so callers can write entries while they iterate over it.
            List<string> keys = new List<string>();
            foreach (string key in Collection.Keys)
            {
                keys.Add(key);
            }
            return keys;
        }
    }

    public virtual void Setup()
    {
        Collection = new Dictionary<string, System.Object>();
        OnDataChanged();
    }

    public T GetFieldValue<T>(string key)
    {
        // A missing key yields default(T) (0, false or null); the cast unboxes to the exact stored
        // type, so reading an int entry as float throws InvalidCastException.
        T returnValue = default(T);
        if (Collection.ContainsKey(key))
        {
            returnValue = (T)Collection[key];
        }
        return returnValue;
    }

    public string GetString(string key)
    {
        return GetFieldValue<string>(key);
    }

    public int GetInt(string key)
    {
        return GetFieldValue<int>(key);
    }

    public bool GetBool(System.Object key)
    {
        return GetFieldValue<bool>(key.ToString());
    }

    public float GetFloat(string key)
    {
        return GetFieldValue<float>(key);
    }

    public object GetDefaultValueForEntry(string key)
    {
        var type = GetFieldValue<object>(key);

        // The key must exist, because a missing key gives null and GetType then throws; string and
        // other types default to null.
        if (type.GetType() == typeof(Boolean))
        {
            return false;
        }
        else if (type.GetType() == typeof(Int32))
        {
            return 0;
        }
        else if (type.GetType() == typeof(Single))
        {
            return 0.0f;
        }
        return null;
    }

    public Dictionary<string, System.Object> GetCompleteCollection()
    {
        // Returns the internal dictionary itself, so edits through it skip the change events.
        return Collection;
    }

    public void SetField<T>(string key, T value)
    {
        // Adds the key or overwrites it; both events fire on every write, even when the value is
        // unchanged.
        if (!Collection.ContainsKey(key))
        {
            Collection.Add(key, value);
        }
        Collection[key] = value;
        OnDataChanged();
        OnValueChanged(key);
    }


    /// <summary>
    /// unboxes the object if its an bool, int, float or string
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void SetField(string key, object value)
    {
        // The key must already exist, because the indexer throws KeyNotFoundException otherwise; a
        // type mismatch only warns, and the new value is stored with its own type.
        object originalValue = Collection[key];
        if (originalValue.GetType() != value.GetType())
        {
            Debug.LogWarning("DataCollection: Setting value of different original type for element: " + key + ". Original type was " + originalValue.GetType() + " | new type is: " + value.GetType());
        }
        if (value.GetType() == typeof(Boolean))
        {
            SetBool(key, (Boolean)value);
        }
        else if (value.GetType() == typeof(Int32))
        {
            SetInt(key, (int)value);
        }
        else if (value.GetType() == typeof(Single))
        {
            SetField(key, (float)value);
        }
        else if (value.GetType() == typeof(String))
        {
            SetString(key, (string)value);
        }
        else
        {
            Debug.LogWarning("Unhandled data collection type for object: " + key);
        }

    }

    public void SetBool(System.Object key, bool value)
    {
        SetField(key.ToString(), value);
    }

    public void SetInt(string key, int value)
    {
        SetField(key, value);
    }

    public void IncreaseInt(string key, int value)
    {
        int newValue = value + GetInt(key);
        SetInt(key, newValue);
    }


    public void SetFloat(string key, float value)
    {
        SetField(key, value);
    }

    public void SetString(string key, string value)
    {
        SetField(key, value);
    }

    public void MergeBoolField(string key, bool value)
    {
        // Acts as a logical OR: true always wins, and false keeps the current value.
        bool newValue = value ? value : (bool)Collection[key];
        SetBool(key, newValue);
    }

    public void MergeIntField(string key, int value)
    {
        // Adds to the current value, so the key must already exist here and hold an int.
        int newValue = (int)Collection[key] + value;
        SetInt(key, newValue);
    }

    public void MergeFloatField(string key, float value)
    {
        float newValue = (float)Collection[key] + value;
        SetFloat(key, newValue);
    }

    public void MergeCollections(DataCollection dataCollection)
    {
        // Keys come from the incoming collection, and each one is merged according to the incoming
        // value's type; strings are skipped with a warning.
        foreach (var collectionKey in dataCollection.Keys)
        {
            System.Object valType = dataCollection.GetFieldValue<System.Object>(collectionKey);
            if (valType.GetType() == typeof(Boolean))
            {
                MergeBoolField(collectionKey, (bool)valType);
            }
            else if (valType.GetType() == typeof(Int32))
            {
                MergeIntField(collectionKey, (int)valType);
            }
            else if (valType.GetType() == typeof(Single))
            {
                MergeFloatField(collectionKey, (float)valType);
            }
            else
            {
                Debug.LogWarning("Unhandled data collection type for object: " + collectionKey);
            }
        }
    }

    public void SetToHighestValue(string key, object compareValue)
    {
        var curValType = GetFieldValue<System.Object>(key);
        if (curValType.GetType() == typeof(Boolean))
        {
            // Bools are ORed, and ints keep the maximum (current 8 against 7 stays 8);
            // compareValue must box the same type as the current value, and floats and strings are
            // left unchanged.
            bool newBoolValue = (bool)compareValue ? (bool)compareValue : (bool)curValType;
            SetBool(key, newBoolValue);
        }
        else if (curValType.GetType() == typeof(Int32))
        {
            int newIntValComparator = (int)compareValue;
            int newIntValCurrent = (int)curValType;
            int newIntVal = Mathf.Max(newIntValComparator, newIntValCurrent);
            SetInt(key, newIntVal);
        }
        else
        {
            Debug.LogWarning("Unhandled data collection type for object: " + key);
        }
    }

    public void IncrementEntryValue(string key)
    {
        var curValType = GetFieldValue<System.Object>(key);
        // Bools become true, while ints and floats go up by 1.
        if (curValType.GetType() == typeof(Boolean))
        {
            bool newBoolValue = true;
            SetBool(key, newBoolValue);
        }
        else if (curValType.GetType() == typeof(Int32))
        {
            int newIntVal = (int)curValType + 1;
            SetInt(key, newIntVal);
        }
        else if (curValType.GetType() == typeof(Single))
        {
            float newFloatVal = (float)curValType + 1.0f;
            SetFloat(key, newFloatVal);
        }
        else
        {
            Debug.LogWarning("Unhandled data collection type for object: " + key);
        }
    }

    public bool HasField(string keyName)
    {
        return Collection.ContainsKey(keyName);
    }
}
