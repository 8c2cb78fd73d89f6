using System;
using System.Globalization;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// State of one license of an account.
    /// </summary>
    public class LicenseInformation
    {
        public bool IsEnabled { get; set; }

        public bool IsInTrial { get; set; }

        public bool IsExpired { get; set; }

        public bool IsUploadBlocked { get; set; }

        /// <summary>
        /// End of the license as the server sends it.
        /// </summary>
        public string ValidUntil { get; set; }

        public Features Features { get; set; }

        /// <summary>
        /// The organization the license belongs to; null for a personal license.
        /// </summary>
        public string OrganizationId { get; set; }

        /// <summary>
        /// ValidUntil as a date; DateTime.MinValue, a date long past, when it is missing or cannot be read.
        /// </summary>
        public DateTime ValidUntilDateTime()
        {
            DateTime result;
            return DateTime.TryParse(ValidUntil, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result) ? result : DateTime.MinValue;
        }
    }
}
