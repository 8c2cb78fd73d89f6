using System;
using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Finds the image a presentation's card shows.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoThumbnailLoader
    {
        /// <summary>
        /// The cached preview when there is one, else the online thumbnail; null when neither is known.
        /// </summary>
        Uri GetThumbnailUri(LorvinoDescriptor lorvinoDescriptor);
    }
}
