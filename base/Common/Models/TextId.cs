/*
 * Gives each id kind value equality on its text, compared ordinally and so case-sensitively, with
 * a hash that agrees with it. The self-referencing type parameter keeps kinds apart: an Oid never
 * equals a Lid with the same text, because the cast to TId gives null.
 */
using System;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// An id kept as text: equal to an id of its kind with the same text.
    /// </summary>
    public abstract class TextId<TId> : IEquatable<TId> where TId : TextId<TId>
    {
        protected TextId(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool Equals(TId other)
        {
            return !ReferenceEquals(other, null) && string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TId);
        }

        public override int GetHashCode()
        {
            // A null Value hashes like the empty string, which keeps the hash consistent with
            // Equals, where two null Values compare equal.
            return StringComparer.Ordinal.GetHashCode(Value ?? string.Empty);
        }

        public override string ToString()
        {
            return Value;
        }

        public static bool operator ==(TextId<TId> left, TextId<TId> right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right as TId);
        }

        public static bool operator !=(TextId<TId> left, TextId<TId> right)
        {
            return !(left == right);
        }
    }
}
