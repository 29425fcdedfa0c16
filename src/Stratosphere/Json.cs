/*
 * Converts between JSON text and plain .NET values. Deserialize parses with System.Text.Json and
 * copies the tree through ToValue into dictionaries, lists and primitives. Serialize builds the
 * text by hand in Write, which recurses into dictionaries and sequences. Any other object is first
 * handed to GameDataLoader, which turns it into a primitive or a member dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Stratosphere
{
    /// <summary>
    /// Plain JSON: objects read as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;,
    /// whole numbers as long, other numbers as double. Serialize writes those, strings, numbers,
    /// enums (by name) and dates; any other object is written by its public members.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// Null for text that is not JSON.
        /// </summary>
        public static object Deserialize(string json)
        {
            // Every exception is caught, including one for null text, so callers get null both for
            // bad text and for the JSON literal null.
            try
            {
                // The document is disposed once it has been converted; ToValue copies everything
                // out, so nothing returned still depends on it.
                using (var document = System.Text.Json.JsonDocument.Parse(json))
                {
                    return ToValue(document.RootElement);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static object ToValue(System.Text.Json.JsonElement element)
        {
            switch (element.ValueKind)
            {
                case System.Text.Json.JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in element.EnumerateObject())
                    {
                        // If a key appears more than once, the indexer keeps its last value.
                        dictionary[property.Name] = ToValue(property.Value);
                    }
                    return dictionary;
                case System.Text.Json.JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in element.EnumerateArray())
                    {
                        list.Add(ToValue(item));
                    }
                    return list;
                case System.Text.Json.JsonValueKind.String:
                    return element.GetString();
                case System.Text.Json.JsonValueKind.Number:
                    long whole;
                    // A number that fits in a long stays exact, so 42 gives 42L; 1.5 or 1e30 fail
                    // TryGetInt64 and give a double.
                    return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
                case System.Text.Json.JsonValueKind.True:
                    return true;
                case System.Text.Json.JsonValueKind.False:
                    return false;
                default:
                    // JSON null lands here and gives null.
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            var builder = new StringBuilder();
            Write(builder, obj);
            return builder.ToString();
        }

        private static void Write(StringBuilder builder, object value)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string || value is char || value is Enum)
            {
                // The library serializer escapes the text, so quotes and control characters stay
                // valid. An enum is written by its ToString name.
                builder.Append(System.Text.Json.JsonSerializer.Serialize(value.ToString()));
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is DateTime)
            {
                // The round-trip "o" format keeps every tick and marks a UTC value with Z and a
                // local value with its offset.
                builder.Append('"').Append(((DateTime)value).ToString("o", CultureInfo.InvariantCulture)).Append('"');
            }
            else if (value is float || value is double || value is decimal)
            {
                // float and decimal go through double first; "R" writes the shortest text that
                // parses back to the same double.
                builder.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value.GetType().IsPrimitive)
            {
                // Only the integer-like primitives reach this branch, because bool and char are
                // handled above; they are written in invariant culture, so -5 gives -5.
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                builder.Append('{');
                bool first = true;
                // Each key is written as a string through ToString, so an int key 3 becomes "3".
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    Write(builder, entry.Key.ToString());
                    builder.Append(':');
                    Write(builder, entry.Value);
                }
                builder.Append('}');
            }
            else if (value is IEnumerable)
            {
                // Strings are caught in an earlier branch, so they never get here and come out as
                // arrays of characters.
                builder.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    Write(builder, item);
                }
                builder.Append(']');
            }
            else
            {
                object plain;
                // A value GameDataLoader can turn into a primitive is written as that primitive;
                // any other value is written as the member dictionary from ObjectToDictionary.
                if (GameDataLoader.TryConvertToPrimitive(value, out plain))
                {
                    Write(builder, plain);
                }
                else
                {
                    Write(builder, GameDataLoader.ObjectToDictionary(value));
                }
            }
        }
    }
}
