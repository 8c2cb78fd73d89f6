/*
 * A Json.NET converter for the three id types that CanConvert accepts. It writes an id as a JSON
 * value and reads one back through the type's Create method.
 */
using System;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Writes Lid, Oid and UserId as their plain text value and reads them back from text or a
    /// number.
    /// </summary>
    public class IdJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Lid) || objectType == typeof(Oid) || objectType == typeof(UserId);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields a null id and not an id with an empty value.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Any token other than a string or an integer throws. An integer 42 becomes the text
            // "42", converted with the invariant culture.
            if (reader.TokenType != JsonToken.String && reader.TokenType != JsonToken.Integer)
            {
                throw new JsonSerializationException($"Unexpected token {reader.TokenType} for {objectType.Name}.");
            }

            var value = Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            if (objectType == typeof(Lid))
            {
                return Lid.Create(value);
            }

            if (objectType == typeof(Oid))
            {
                return Oid.Create(value);
            }

            // Only UserId is left once Lid and Oid are ruled out, because CanConvert admits no
            // other type.
            return UserId.Create(value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // Writes whatever the id's ToString returns, as a JSON string.
            writer.WriteValue(value.ToString());
        }
    }
}
