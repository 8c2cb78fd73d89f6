/*
 * A MEF-exported contract that writes a lorvino to a pez file at the given path. The flag lets the
 * write go ahead despite missing contents.
 */
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Interfaces.IO
{
    [InheritedExport]
    public interface IPezFileCreator
    {
        Task<ExportFileCreationResult> CreatePezFile(LorvinoDescriptor lorvinoDescriptor, string pezFilePath, bool ignoreMissingContents);
    }
}
