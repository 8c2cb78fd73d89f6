/*
 * A parsed appcast entry: the update version, the changelog and download URLs, whether the update
 * is critical, and the checksum.
 */
using System;

namespace Lorvino.Desktop.Models.Update
{
    public class AppCast
    {
        public Version UpdateVersion { get; set; }

        public string ChangelogUrl { get; set; }

        public string DownloadUrl { get; set; }

        public UpdateType UpdateType { get; set; }

        public string CheckSum { get; set; }
    }
}
