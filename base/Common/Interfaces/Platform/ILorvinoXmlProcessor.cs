using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces.Platform
{
    /// <summary>
    /// Reads and rewrites the content XML of a presentation.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoXmlProcessor
    {
    }
}
