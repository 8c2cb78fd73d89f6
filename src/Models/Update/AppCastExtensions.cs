/*
 * Derives the updater's file name from the appcast download URL, giving null when the appcast or
 * URL is null or empty.
 */
using System;

namespace Lorvino.Desktop.Models.Update
{
    public static class AppCastExtensions
    {
        public static string GetUpdaterFileName(this AppCast appCast)
        {
            if (string.IsNullOrEmpty(appCast?.DownloadUrl))
            {
                return null;
            }

            var index = appCast.DownloadUrl.LastIndexOfAny(new[] { '\\', '/' });

            return appCast.DownloadUrl.Substring(index + 1, appCast.DownloadUrl.Length - index - 1);
        }
    }
}
