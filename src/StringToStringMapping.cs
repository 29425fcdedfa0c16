/*
 * String key-value pair that Unity can serialize through the Serializable attribute.
 */
using System;
using UnityEngine;

[Serializable]
public class StringToStringMapping {
    public string Key;
    public string Value;
}
