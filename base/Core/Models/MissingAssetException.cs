using System;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// A media file the presentation needs is neither in the package nor could be downloaded.
    /// </summary>
    public class MissingAssetException : Exception
    {
        public MissingAssetException()
            : base("A media file of the presentation is missing.")
        {
        }
    }
}
