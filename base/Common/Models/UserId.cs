using System;
using System.Globalization;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Id of a user account on the server; the server's ids are whole numbers kept as text.
    /// </summary>
    [JsonConverter(typeof(IdJsonConverter))]
    public sealed class UserId : TextId<UserId>
    {
        /// <summary>
        /// Stands for someone who has no account, such as an invitee who is not a user yet.
        /// </summary>
        public static readonly UserId Invalid = new UserId(string.Empty);

        private UserId(string value)
            : base(value)
        {
        }

        /// <summary>
        /// The id as a number, or 0 when the value is not a whole number.
        /// </summary>
        public int IntegerValue
        {
            get
            {
                int result;
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
            }
        }

        /// <summary>
        /// Returns null for a null or blank value, so a missing id stays missing.
        /// </summary>
        public static UserId Create(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return new UserId(value.Trim());
        }
    }
}
