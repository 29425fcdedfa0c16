// Stand-in for SimpleJson's JsonObject (outside library): a JSON object is a string-keyed dictionary of values.
using System.Collections.Generic;

namespace SimpleJson
{
    // Indexer, ContainsKey, TryGetValue and Count come from the dictionary; being an IDictionary<string, object>
    // also lets src's GetValueOrNull extension read it. Nested objects are JsonObjects too.
    public class JsonObject : Dictionary<string, object>
    {
    }
}
