using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Shows the program's dialogs and message boxes.
    /// </summary>
    [InheritedExport]
    public interface IDialogDisplayer
    {
    }
}
