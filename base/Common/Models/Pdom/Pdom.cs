using System.Collections.Generic;

namespace JalleRio.Windows.Common.Models.Pdom
{
    /// <summary>
    /// The document model of a presentation's content.
    /// </summary>
    public class Pdom
    {
        public IList<MediaAsset> MediaAssets { get; } = new List<MediaAsset>();

        /// <summary>
        /// The files of the fonts the content uses.
        /// </summary>
        public IList<string> FontFileNames { get; } = new List<string>();
    }
}
