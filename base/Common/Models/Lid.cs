using System;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Local id of a presentation: the name of its folder in the local store.
    /// </summary>
    [JsonConverter(typeof(IdJsonConverter))]
    public sealed class Lid : IEquatable<Lid>
    {
        public static readonly Lid Empty = new Lid(string.Empty);

        private Lid(string value)
        {
            Value = value;
        }

        public string Value { get; }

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

        public bool Equals(Lid other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Lid);
        }

        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(Value);
        }

        public override string ToString()
        {
            return Value;
        }

        public static bool operator ==(Lid left, Lid right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        public static bool operator !=(Lid left, Lid right)
        {
            return !(left == right);
        }
    }
}
