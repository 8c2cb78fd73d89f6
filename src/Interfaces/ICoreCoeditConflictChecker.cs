/*
 * A MEF-exported check that compares a lorvino with its online copy and reports one of the four
 * CoreCoeditConflictState values.
 */
using System.Threading.Tasks;
using Lorvino.Desktop.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Interfaces
{
    [InheritedExport]
    public interface ICoreCoeditConflictChecker
    {
        Task<CoreCoeditConflictState> CheckForOnlineChanges(LorvinoDescriptor lorvinoDescriptor);
    }
}
