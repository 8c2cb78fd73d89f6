using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.IO
{
    /// <summary>
    /// Exports presentations to PDF files, where the product offers it.
    /// </summary>
    [InheritedExport]
    public interface IPdfFileExporter
    {
        bool IsAvailable { get; }

        void LogSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor);

        void ExportToPdf(LorvinoDescriptor lorvinoDescriptor);
    }
}
