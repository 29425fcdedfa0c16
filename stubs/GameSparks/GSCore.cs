// Stand-in for the GameSparks SDK (outside library): GS, GSData, GSRequestData, the typed request and
// response bases, the JSON they carry, and the transport that hands each request to the in-process
// GameSparksStandInService and delivers its answer on the next engine frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using GameSparks.Api.Messages;
using UnityEngine;

/// <summary>The SDK's settings asset; the stand-in service needs no address or secret.</summary>
public class GameSparksSettings : ScriptableObject
{
    static GameSparksSettings s_instance;

    public static bool DebugBuild { get; set; }

    public static bool PreviewBuild { get; set; }

    public static void SetInstance(GameSparksSettings settings)
    {
        s_instance = settings;
    }
}

/// <summary>The SDK's scene component, which holds the settings to connect with.</summary>
public class GameSparksUnity : MonoBehaviour
{
    /// <summary>
    /// This stub component has no behaviour and starts nothing, unlike the SDK's, which sets up the
    /// connection with these settings.
    /// </summary>
    public GameSparksSettings settings;
}

namespace GameSparks.Core
{
    public static class GS
    {
        /// <summary>The in-process service is always reachable.</summary>
        public static bool Available
        {
            // The SDK's flag is false until its connection is up and again after the connection
            // drops; here it never changes.
            get { return true; }
        }
    }

    /// <summary>A JSON object: nested objects are GSData, arrays are List&lt;object&gt; of plain values and
    /// Dictionary&lt;string, object&gt;, numbers are double.</summary>
    public class GSData
    {
        readonly Dictionary<string, object> m_data;

        internal GSData() : this(new Dictionary<string, object>())
        {
        }

        internal GSData(IDictionary<string, object> data)
        {
            m_data = data as Dictionary<string, object> ?? new Dictionary<string, object>(data);
        }

        public IDictionary<string, object> BaseData
        {
            get { return m_data; }
        }

        public string JSON
        {
            get { return GSJson.Write(m_data, false); }
        }

        public bool ContainsKey(string key)
        {
            return m_data.ContainsKey(key);
        }

        public string GetString(string key)
        {
            return Get(key) as string;
        }

        public int? GetInt(string key)
        {
            object value = Get(key);
            return value is IConvertible ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : (int?)null;
        }

        public GSData GetGSData(string key)
        {
            return Get(key) as GSData;
        }

        public override string ToString()
        {
            return JSON;
        }

        internal object Get(string key)
        {
            object value;
            return m_data.TryGetValue(key, out value) ? value : null;
        }
    }

    public class GSRequestData : GSData
    {
        public GSRequestData()
        {
        }

        /// <summary>Reads a JSON object; any other JSON value leaves the data empty.</summary>
        public GSRequestData(string json) : base(GSJson.Parse(json, true) is GSData data ? data.BaseData : new Dictionary<string, object>())
        {
        }

        public object this[string key]
        {
            get { return Get(key); }
            set { BaseData[key] = value; }
        }

        public GSRequestData Add(string key, object value)
        {
            BaseData[key] = value;
            return this;
        }

        public GSRequestData AddJSONStringAsObject(string key, string json)
        {
            BaseData[key] = GSJson.Parse(json, true);
            return this;
        }
    }

    public class GSTypedResponse
    {
        internal GSData response;

        public GSData Errors
        {
            get { return response.GetGSData("error"); }
        }

        public bool HasErrors
        {
            get { return Errors != null; }
        }

        public GSData ScriptData
        {
            get { return response.GetGSData("scriptData"); }
        }

        internal long? GetLong(string key)
        {
            object value = response.Get(key);
            return value is IConvertible ? Convert.ToInt64(value, CultureInfo.InvariantCulture) : (long?)null;
        }
    }

    public class GSMessage
    {
        internal GSData message;

        public string JSONString
        {
            get { return message.JSON; }
        }
    }

    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse, new()
    {
        protected GSTypedRequest(string requestClass)
        {
            JSONData = new GSRequestData();
            JSONData["@class"] = requestClass;
        }

        public GSRequestData JSONData { get; private set; }

        /// <summary>Sends the request as it stands now; the callback runs on a later frame.</summary>
        public void Send(Action<TResponse> callback)
        {
            GSTransport.Send(JSONData.JSON, answer =>
            {
                if (callback != null)
                {
                    callback(new TResponse { response = answer });
                }
            });
        }

        protected TRequest Set(string key, object value)
        {
            JSONData[key] = value;
            return (TRequest)this;
        }
    }

    /// <summary>Carries request JSON text to the service and the answers back, one engine frame later.</summary>
    internal static class GSTransport
    {
        static readonly List<Action> s_pending = new List<Action>();

        internal static void Send(string requestJson, Action<GSData> deliver)
        {
            Debug.Log("[GameSparks] request " + Shorten(requestJson));
            Later(() =>
            {
                string answer = GameSparks.GameSparksStandInService.Handle(requestJson);
                Debug.Log("[GameSparks] answer " + Shorten(answer));
                deliver((GSData)GSJson.Parse(answer, true));
            });
        }

        static string Shorten(string json)
        {
            return json.Length > 400 ? json.Substring(0, 400) + "..." : json;
        }

        internal static void Post(string messageJson)
        {
            Later(() => GSMessageDispatch.Deliver((GSData)GSJson.Parse(messageJson, true)));
        }

        static void Later(Action action)
        {
            s_pending.Add(action);
            Engine.FrameStarted -= Pump;
            Engine.FrameStarted += Pump;
        }

        static void Pump()
        {
            Engine.FrameStarted -= Pump;
            List<Action> due = new List<Action>(s_pending);
            s_pending.Clear();
            foreach (Action action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }

    /// <summary>JSON text to and from object trees, with System.Text.Json.</summary>
    internal static class GSJson
    {
        /// <summary>With wrap, an object that is a value of another object (or the root) becomes GSData;
        /// objects inside arrays stay Dictionary&lt;string, object&gt;.</summary>
        internal static object Parse(string json, bool wrap)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return Read(document.RootElement, wrap);
            }
        }

        static object Read(JsonElement element, bool wrap)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> data = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        data[property.Name] = Read(property.Value, wrap);
                    }
                    return wrap ? new GSData(data) : (object)data;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Read(item, false));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        internal static string Write(object value, bool indented)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions { Indented = indented, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteValue(writer, value);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void WriteValue(Utf8JsonWriter writer, object value)
        {
            if (value is GSData)
            {
                value = ((GSData)value).BaseData;
            }
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string || value is char)
            {
                writer.WriteStringValue(value.ToString());
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is Enum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    WriteValue(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    WriteValue(writer, item);
                }
                writer.WriteEndArray();
            }
            else
            {
                // Numbers, and any other value written as its text: as a number when the text is one.
                double number;
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && !double.IsNaN(number) && !double.IsInfinity(number))
                {
                    writer.WriteNumberValue(number);
                }
                else
                {
                    writer.WriteStringValue(text);
                }
            }
        }
    }
}

namespace GameSparks.Collection
{
    internal static class NamespaceAnchor
    {
    }
}

namespace GameSparks.Platforms
{
    internal static class NamespaceAnchor
    {
    }
}

namespace GameSparks.Api.MessageTypes
{
    internal static class NamespaceAnchor
    {
    }
}
