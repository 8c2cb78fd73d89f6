/*
 * Extension methods that read JSON without throwing: one parses an array and reports failure, the
 * other reads a property as text or null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalleRio.Windows.Desktop.Helpers
{
    /// <summary>
    /// Lenient reading of JSON written by older versions.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Only JsonException is caught; on failure false is returned and array keeps the value it
        /// had.
        /// </summary>
        public static bool TryParseJArray(this string json, ref JArray array)
        {
            try
            {
                array = JArray.Parse(json);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        public static string GetString(this JObject jObject, string propertyName)
        {
            var token = jObject[propertyName];
            // Missing and JSON-null properties both give null; a string gives its text, other
            // tokens their JSON text.
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }
    }
}
