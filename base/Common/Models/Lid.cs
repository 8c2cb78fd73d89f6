using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Local id of a presentation: the name of its folder in the local store.
    /// </summary>
    [JsonConverter(typeof(IdJsonConverter))]
    public sealed class Lid : TextId<Lid>
    {
        public static readonly Lid Empty = new Lid(string.Empty);

        private Lid(string value)
            : base(value)
        {
        }

        /// <summary>
        /// Returns null for a null or blank value, so a missing id stays missing.
        /// </summary>
        public static Lid Create(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return new Lid(value.Trim());
        }
    }
}
