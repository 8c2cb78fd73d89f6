/*
 * A single pez import run, which may ignore missing media and reports a PezFileImportResult.
 */
using Lorvino.Desktop.Models;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Interfaces.IO
{
    public interface IPezImportSession
    {
        Task<PezFileImportResult> ImportPezFile(bool ignoreMissingMedia);
    }
}
