/*
 * Implements ISerializer with MiniJson. Reading goes through Json.Deserialize and then
 * GameDataLoader.ValueToObject; writing first converts non-generic objects to dictionaries.
 */
using System;
using System.Collections.Generic;

namespace Stratosphere
{
    public class MiniJsonInstance : ISerializer
    {
        #region ISerializer members

        /// <summary>
        /// The top-level JSON may be an object, an array (such as a replay's action list) or a scalar.
        /// </summary>
        public T DeserializeObject<T>(string json)
            where T : new()
        {
            var deserializeJson = Json.Deserialize(json);
            return GameDataLoader.ValueToObject<T>(deserializeJson);
        }

        /// <summary>
        /// The strategy argument is ignored, so both overloads behave the same.
        /// </summary>
        public T DeserializeObject<T>(string json, object jsonSerializerStrategy)
       where T : new()
        {
            return this.DeserializeObject<T>(json);
        }

        public string SerializeObject(object json)
        {
            Type type = json.GetType();
            // Generic types such as lists or dictionaries go straight to Json.Serialize, while any
            // other object is flattened by ObjectToDictionary first. A null argument throws at
            // GetType.
            bool genericType = type.IsGenericType;
            if (genericType)
            {
                return Json.Serialize(json);
            }
            var dictionary = GameDataLoader.ObjectToDictionary(json);
            return Json.Serialize(dictionary);
        }

        public string SerializeObject(object json, object jsonSerializerStrategy)
        {
            return this.SerializeObject(json);
        }

        #endregion ISerializer members
    }
}
