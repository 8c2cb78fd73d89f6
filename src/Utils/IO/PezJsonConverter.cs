/*
 * Serializes a presentation descriptor to a fixed set of JSON properties and reads it back field
 * by field through Newtonsoft.Json's JObject and JsonSerializer. ReadJson tolerates missing
 * properties by falling back to default values through ReadValue. WriteJson emits every property,
 * including some that ReadJson never reads.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Desktop.Utils.IO
{
    /// <summary>
    /// Maps LorvinoDescriptor to and from the package's JSON metadata. Dates are stored as
    /// milliseconds since 1970.
    /// </summary>
    public class PezJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Matches LorvinoDescriptor and any type derived from it.
            return typeof(LorvinoDescriptor).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // existingValue is ignored; each read builds a fresh descriptor.
            var lorvinoDescriptor = new LorvinoDescriptor();

            var jObject = JObject.Load(reader);
            // Each missing key yields default(T), which is false, null or 0; a missing date
            // therefore becomes 0 milliseconds, the epoch itself, rather than an error.
            lorvinoDescriptor.IsOnlineOnly = ReadValue<bool>(jObject, "onlineOnly");
            lorvinoDescriptor.ThumbnailUrl = ReadValue<string>(jObject, "previewUrl");
            lorvinoDescriptor.CanEdit = ReadValue<bool>(jObject, "canEdit");
            lorvinoDescriptor.OwnerId = UserId.Create(ReadValue<string>(jObject, "owner"));
            lorvinoDescriptor.Lid = Lid.Create(ReadValue<string>(jObject, "lid"));
            lorvinoDescriptor.Oid = Oid.Create(ReadValue<string>(jObject, "oid"));
            lorvinoDescriptor.Hash = ReadValue<string>(jObject, "hash");
            lorvinoDescriptor.Description = ReadValue<string>(jObject, "description");
            lorvinoDescriptor.UploadedHash = ReadValue<string>(jObject, "uploadedHash");
            lorvinoDescriptor.Title = ReadValue<string>(jObject, "title");
            lorvinoDescriptor.LastModifiedAt = ReadValue<double>(jObject, "lastModified").ToDateTimeFromMilliseconds();
            lorvinoDescriptor.PrivacyLevel = ReadValue<string>(jObject, "privacy").FromPezPrivacyLevelString();
            lorvinoDescriptor.OnlineVersion = ReadValue<uint>(jObject, "currentVersion");
            lorvinoDescriptor.CreatedAt = ReadValue<double>(jObject, "created").ToDateTimeFromMilliseconds();

            return lorvinoDescriptor;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Requires value to be a LorvinoDescriptor with OwnerId and Lid set, since both are
            // dereferenced; a null Oid is written as JSON null.
            var pezLorvinoDescriptor = value as LorvinoDescriptor;

            writer.WriteStartObject();
            WriteValue(writer, serializer, "onlineOnly", pezLorvinoDescriptor.IsOnlineOnly);
            WriteValue(writer, serializer, "previewUrl", pezLorvinoDescriptor.ThumbnailUrl);
            WriteValue(writer, serializer, "canEdit", pezLorvinoDescriptor.CanEdit);
            WriteValue(writer, serializer, "owner", pezLorvinoDescriptor.OwnerId.Value);
            // These three keys are written but never read back: the owner names are always empty
            // and dir repeats the lid.
            WriteValue(writer, serializer, "ownerFirstName", string.Empty);
            WriteValue(writer, serializer, "ownerLastName", string.Empty);
            WriteValue(writer, serializer, "lid", pezLorvinoDescriptor.Lid.Value);
            WriteValue(writer, serializer, "dir", pezLorvinoDescriptor.Lid.Value);
            WriteValue(writer, serializer, "oid", pezLorvinoDescriptor.Oid?.Value);
            WriteValue(writer, serializer, "hash", pezLorvinoDescriptor.Hash);
            WriteValue(writer, serializer, "description", pezLorvinoDescriptor.Description);
            WriteValue(writer, serializer, "uploadedHash", pezLorvinoDescriptor.UploadedHash);
            WriteValue(writer, serializer, "title", pezLorvinoDescriptor.Title);
            WriteValue(writer, serializer, "lastModified", pezLorvinoDescriptor.LastModifiedAt.ToMillisecondsFrom1970());
            WriteValue(writer, serializer, "privacy", pezLorvinoDescriptor.PrivacyLevel.ToPezPrivacyLevelString());
            WriteValue(writer, serializer, "currentVersion", pezLorvinoDescriptor.OnlineVersion);
            WriteValue(writer, serializer, "created", pezLorvinoDescriptor.CreatedAt.ToMillisecondsFrom1970());
            writer.WriteEndObject();
        }

        private T ReadValue<T>(JObject jObject, string name)
        {
            JToken value;
            // The property name must match exactly as written; a present key is converted with
            // Value<T>.
            if (jObject.TryGetValue(name, out value))
            {
                return value.Value<T>();
            }

            return default(T);
        }

        private void WriteValue(JsonWriter writer, JsonSerializer serializer, string name, object value)
        {
            writer.WritePropertyName(name);
            // Going through the serializer applies its settings and converters to each value, and
            // a null value still gets its property name followed by null.
            serializer.Serialize(writer, value);
        }
    }
}
