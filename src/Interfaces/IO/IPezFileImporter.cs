/*
 * A pez import functionality. It offers a general import and an import of a file dropped at a
 * given path.
 */
using JalleRio.Windows.Core.Interfaces;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Interfaces.IO
{
    public interface IPezFileImporter : IFunctionality
    {
        Task Import();

        Task ImportDroppedPezFile(string pezFilePath);
    }
}
