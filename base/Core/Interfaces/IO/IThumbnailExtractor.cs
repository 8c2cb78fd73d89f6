using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.IO
{
    /// <summary>
    /// Makes preview images of videos; taken by the portable file creator for the products.
    /// </summary>
    [InheritedExport]
    public interface IThumbnailExtractor
    {
    }
}
