using System;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Converts between the server's privacy text, the online levels, the desktop levels and the
    /// text kept in portable packages. Unknown or missing text reads as private.
    /// </summary>
    public static class PrivacyLevelExtensions
    {
        private const string PrivateText = "private";
        private const string HiddenText = "hidden";
        private const string PublicText = "public";
        private const string PublicReusableText = "public-reusable";

        public static OnlinePrivacyLevels ToOnlinePrivacyLevel(this string privacy)
        {
            // Parsing through the desktop level means the text "public-reusable" also maps to
            // online Public.
            switch (privacy.FromPezPrivacyLevelString())
            {
                case DesktopPrivacyLevel.Public:
                case DesktopPrivacyLevel.PublicReusable:
                    return OnlinePrivacyLevels.Public;
                case DesktopPrivacyLevel.Hidden:
                    return OnlinePrivacyLevels.Hidden;
                default:
                    return OnlinePrivacyLevels.Private;
            }
        }

        /// <summary>
        /// A public presentation that may be reused becomes PublicReusable; reuse does not change
        /// the other levels.
        /// </summary>
        public static DesktopPrivacyLevel ToDesktopPrivacyLevel(this OnlinePrivacyLevels privacy, bool copyright)
        {
            switch (privacy)
            {
                case OnlinePrivacyLevels.Public:
                    return copyright ? DesktopPrivacyLevel.PublicReusable : DesktopPrivacyLevel.Public;
                case OnlinePrivacyLevels.Hidden:
                    return DesktopPrivacyLevel.Hidden;
                // Private and any value outside the enum land here.
                default:
                    return DesktopPrivacyLevel.Private;
            }
        }

        public static DesktopPrivacyLevel FromPezPrivacyLevelString(this string privacy)
        {
            // Null becomes empty and falls through to Private; " PUBLIC " reads as Public.
            var text = (privacy ?? string.Empty).Trim();
            if (string.Equals(text, PublicReusableText, StringComparison.OrdinalIgnoreCase))
            {
                return DesktopPrivacyLevel.PublicReusable;
            }

            if (string.Equals(text, PublicText, StringComparison.OrdinalIgnoreCase))
            {
                return DesktopPrivacyLevel.Public;
            }

            if (string.Equals(text, HiddenText, StringComparison.OrdinalIgnoreCase))
            {
                return DesktopPrivacyLevel.Hidden;
            }

            // This also covers the literal "private" text, so PrivateText needs no check of its
            // own.
            return DesktopPrivacyLevel.Private;
        }

        public static string ToPezPrivacyLevelString(this DesktopPrivacyLevel privacy)
        {
            switch (privacy)
            {
                case DesktopPrivacyLevel.PublicReusable:
                    return PublicReusableText;
                case DesktopPrivacyLevel.Public:
                    return PublicText;
                case DesktopPrivacyLevel.Hidden:
                    return HiddenText;
                // Private and any undefined enum value are written as "private", so parsing this
                // method's output back always gives a defined level.
                default:
                    return PrivateText;
            }
        }
    }
}
