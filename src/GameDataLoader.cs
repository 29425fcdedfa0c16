using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using Stratosphere;
using UnityEngine;

/// <summary>
/// Loads the game data tables, and maps plain JSON values (dictionaries, lists, numbers, strings)
/// onto the game's data classes and back. The tables ship with the game as one JSON array per
/// table, Assets/DataTable/&lt;TypeName&gt;.json under Application.dataPath.
/// </summary>
public class GameDataLoader
{
    public class DownloadContext
    {
        public BackendErrorCode errorCode = BackendErrorCode.S_OK;
    }

    private static string TableFolder
    {
        get { return Path.Combine(Application.dataPath, "DataTable"); }
    }

    /// <summary>
    /// Nothing is downloaded: the tables are local files, so this only checks that they are there.
    /// </summary>
    public IEnumerator InitializeAssetBundles(DownloadContext context)
    {
        if (!Directory.Exists(TableFolder))
        {
            Debug.LogError("GameDataLoader: no data tables at " + TableFolder);
            context.errorCode = BackendErrorCode.DownloadFailed;
        }
        yield break;
    }

    /// <summary>
    /// Adds the rows of the table named bundleName to container; a missing table is logged and
    /// adds nothing.
    /// </summary>
    public IEnumerator LoadAssetBundleJSONFile<T>(string bundleName, List<T> container)
    {
        TextAsset table = AssetBundle.LoadFromFile(TableFolder).LoadAsset<TextAsset>(bundleName);
        if (table == null)
        {
            Debug.LogError("GameDataLoader: missing data table " + bundleName + " in " + TableFolder);
            yield break;
        }
        container.AddRange(JsonMapper.ToObject<List<T>>(table.text));
        yield return null;
    }

    /// <summary>
    /// A new T filled from data; null data gives default(T).
    /// </summary>
    public static T DictionaryToObject<T>(IDictionary<string, object> data)
    {
        if (data == null)
        {
            return default(T);
        }
        return (T)ToObject(data, typeof(T));
    }

    /// <summary>
    /// A T made from a plain JSON value (object, array or scalar); null gives default(T).
    /// </summary>
    public static T ValueToObject<T>(object value)
    {
        return value == null ? default(T) : (T)ConvertValue(value, typeof(T));
    }

    /// <summary>
    /// Sets only the members named in data, so target keeps everything else.
    /// </summary>
    public static void CopyDictionaryToObject<T>(T target, IDictionary<string, object> data)
    {
        Fill(target, data);
    }

    /// <summary>
    /// The public data members of obj with their values as they are (not converted): properties
    /// with a public getter and setter (none for structs) and fields that can be written.
    /// </summary>
    public static Dictionary<string, object> ObjectToDictionary(object obj)
    {
        var dictionary = new Dictionary<string, object>();
        Type type = obj.GetType();
        if (!type.IsValueType)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetGetMethod() != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
                {
                    dictionary[property.Name] = property.GetValue(obj, null);
                }
            }
        }
        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!field.IsInitOnly)
            {
                dictionary[field.Name] = field.GetValue(obj);
            }
        }
        return dictionary;
    }

    /// <summary>
    /// For a value with a conversion operator to a primitive type (such as SecuredInt to int), that
    /// primitive value.
    /// </summary>
    public static bool TryConvertToPrimitive(object value, out object primitive)
    {
        Type type = value.GetType();
        MethodInfo conversion = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m =>
            (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType.IsPrimitive &&
            m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == type);
        primitive = conversion != null ? conversion.Invoke(null, new[] { value }) : null;
        return conversion != null;
    }

    private static object ToObject(IDictionary<string, object> data, Type type)
    {
        object target = Activator.CreateInstance(type.IsInterface ? typeof(Dictionary<string, object>) : type);
        Fill(target, data);
        return target;
    }

    private static void Fill(object target, IDictionary<string, object> data)
    {
        Type type = target.GetType();
        Type dictionaryType = type.GetInterfaces().Concat(new[] { type }).FirstOrDefault(t =>
            t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDictionary<,>));
        if (dictionaryType != null)
        {
            Type keyType = dictionaryType.GetGenericArguments()[0];
            Type valueType = dictionaryType.GetGenericArguments()[1];
            var dictionary = (IDictionary)target;
            foreach (var entry in data)
            {
                // Untyped values keep their JSON form; nested objects become the same dictionary type.
                object value = valueType == typeof(object) ? Untyped(entry.Value, type) : ConvertValue(entry.Value, valueType);
                dictionary[ConvertValue(entry.Key, keyType)] = value;
            }
            return;
        }

        foreach (var entry in data)
        {
            try
            {
                PropertyInfo property = type.GetProperty(entry.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                FieldInfo field = type.GetField(entry.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(target, ConvertValue(entry.Value, property.PropertyType), null);
                }
                else if (field != null && !field.IsInitOnly)
                {
                    field.SetValue(target, ConvertValue(entry.Value, field.FieldType));
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("GameDataLoader: can't set " + type.Name + "." + entry.Key + ": " + e.Message);
            }
        }
    }

    private static object Untyped(object value, Type dictionaryType)
    {
        var nested = value as IDictionary<string, object>;
        if (nested != null)
        {
            return ToObject(nested, dictionaryType);
        }
        var list = value as IList;
        if (list != null && !(value is string))
        {
            return list.Cast<object>().Select(item => Untyped(item, dictionaryType)).ToList();
        }
        return value;
    }

    private static object ConvertValue(object value, Type type)
    {
        if (value == null)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type.IsInstanceOfType(value))
        {
            return value;
        }
        if (type.IsEnum)
        {
            return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, Convert.ToInt64(value));
        }
        if (type == typeof(string))
        {
            return value is IDictionary || value is IList ? Json.Serialize(value) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        if (type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime))
        {
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        MethodInfo conversion = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m =>
            (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == type &&
            m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsPrimitive);
        if (conversion != null)
        {
            return conversion.Invoke(null, new[] { ConvertValue(value, conversion.GetParameters()[0].ParameterType) });
        }
        var data = value as IDictionary<string, object>;
        if (data != null)
        {
            return ToObject(data, type);
        }
        var items = value as IEnumerable;
        if (items != null)
        {
            Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault() ?? typeof(object);
            IList list = (IList)Activator.CreateInstance(type.IsArray || type.IsInterface ? typeof(List<>).MakeGenericType(elementType) : type);
            foreach (object item in items)
            {
                list.Add(ConvertValue(item, elementType));
            }
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(elementType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            return list;
        }
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
