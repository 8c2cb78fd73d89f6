using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Online id of a presentation, given by the server when it is first uploaded.
    /// </summary>
    [JsonConverter(typeof(IdJsonConverter))]
    public sealed class Oid : TextId<Oid>
    {
        private Oid(string value)
            : base(value)
        {
        }

        /// <summary>
        /// Returns null for a null or blank value, so a missing id stays missing.
        /// </summary>
        public static Oid Create(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return new Oid(value.Trim());
        }
    }
}
