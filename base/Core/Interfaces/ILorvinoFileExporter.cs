using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Exports a presentation to a file; every exporter is exported under this contract for the card's menu.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoFileExporter
    {
        string Extension { get; }

        /// <summary>
        /// What the card's menu offers to export to.
        /// </summary>
        string TargetName { get; }

        Task ExportLorvinoFileAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
