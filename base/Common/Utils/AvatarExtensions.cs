using System;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Gives people without an avatar image the default one.
    /// </summary>
    public static class AvatarExtensions
    {
        public const string DefaultAvatarUrl = "https://assets.lorvino.example/avatars/default.png";

        /// <summary>
        /// A blank avatar, or one that is not an absolute address, is replaced by the default
        /// avatar.
        /// </summary>
        public static string GetNotBlankAvatar(this string avatar)
        {
            if (string.IsNullOrWhiteSpace(avatar) || !Uri.IsWellFormedUriString(avatar.Trim(), UriKind.Absolute))
            {
                return DefaultAvatarUrl;
            }

            return avatar.Trim();
        }
    }
}
