/*
 * Deep-copies an object by writing it into a memory stream with BinaryFormatter and reading it
 * back; every type in the object graph must be serializable, or Serialize throws.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class ObjectExtensions
{
    public static T DeepClone<T>(this T obj)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(ms, obj);
            // Rewinds the stream so Deserialize reads from the first written byte.
            ms.Position = 0;

            return (T)formatter.Deserialize(ms);
        }
    }
}
