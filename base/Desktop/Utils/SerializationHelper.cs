/*
 * Converts objects to and from JSON with Newtonsoft.Json's default settings plus any converters
 * passed in.
 */
using Newtonsoft.Json;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Turns objects into JSON and back with Newtonsoft.Json.
    /// </summary>
    public class SerializationHelper : ISerializationHelper
    {
        public string Serialize(object value, params JsonConverter[] converters)
        {
            // A null converter array, which an explicit null argument produces, becomes an empty
            // one.
            return JsonConvert.SerializeObject(value, converters ?? new JsonConverter[0]);
        }

        public T Deserialize<T>(string json, params JsonConverter[] converters)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                // Null, empty or whitespace-only text gives default(T), which is null for
                // reference types, instead of a parse error.
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(json, converters ?? new JsonConverter[0]);
        }
    }
}
