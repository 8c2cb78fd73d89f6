/*
 * Reduces absolute media URLs from a fixed set of storage, video and local hosts to a host-free
 * path, so the same media can be matched across hosts. Anything else yields null. The extension
 * method recognises local media URLs by comparing the host, ignoring case, with
 * CoreLocalMediaHostName, and IsLocalUrl delegates to it.
 */
using System;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Desktop.Utils.Lorvino
{
    public class CoreMediaManager : MediaManager
    {
        public const string S3UsWestTwoHost = "s3-us-west-2.amazonaws.com";
        public const string CoreLocalMediaHostName = "local.assets.example";

        public CoreMediaManager(IMediaStore mediaStore,
            IHashProvider hashProvider,
            IBinaryDownloaderService binaryDownloaderService,
            IConnectionHealthChecker connectionHealthChecker)
            : base(mediaStore, hashProvider, binaryDownloaderService, connectionHealthChecker)
        {
        }

        public override string CreateUnifiedMediaUrl(string url)
        {
            Uri uri;
            // Relative or unparseable input, including null, fails TryCreate and falls through to
            // null.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                var host = uri.Host;
                if (host.EndsWith("s3.amazonaws.com") ||
                    host.EndsWith(S3UsWestTwoHost) ||
                    host.EndsWith("static.cdn.example") ||
                    host.EndsWith("content.uploads.example"))
                {
                    var mediaString = "/media";
                    var convertedString = "/converted";
                    var templateAdminString = "/templateadmin-pdf-symbol";

                    // The first marker found wins, checked in the order media, converted,
                    // template-admin. Example: "/bucket/media/x.png" finds "/media" at index 7 and
                    // returns "/media/x.png". A listed host whose path has no marker returns null.
                    var absolutePath = uri.AbsolutePath;
                    var index = -1;
                    if (absolutePath.Contains(mediaString))
                    {
                        index = absolutePath.IndexOf(mediaString);
                    }
                    else if (absolutePath.Contains(convertedString))
                    {
                        index = absolutePath.IndexOf(convertedString);
                    }
                    else if (absolutePath.Contains(templateAdminString))
                    {
                        index = absolutePath.IndexOf(templateAdminString);
                    }

                    if (index > -1)
                    {
                        return absolutePath.Substring(index);
                    }
                }
                else if (host.EndsWith("youtube.com") || host == VideoThumbnailUrlProvider.YoutubeThumbnailHost || host == CoreLocalMediaHostName)
                {
                    return uri.AbsolutePath;
                }
            }

            return null;
        }

        public override bool IsLocalUrl(string url)
        {
            return url.IsLocalMediaUrl();
        }
    }

    public static class CoreMediaManagerExtensions
    {
        /// <summary>
        /// Uri.TryCreate returns false for null, so a null URL gives false rather than throwing.
        /// </summary>
        public static bool IsLocalMediaUrl(this string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && string.Equals(uri.Host, CoreMediaManager.CoreLocalMediaHostName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
