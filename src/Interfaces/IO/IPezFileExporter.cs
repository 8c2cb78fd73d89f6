/*
 * A pez export functionality. It can log that export was picked from a context menu, and it
 * performs the export asynchronously.
 */
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Interfaces.IO
{
    public interface IPezFileExporter : IFunctionality
    {
        void LogSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor);

        Task ExportToPezAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
