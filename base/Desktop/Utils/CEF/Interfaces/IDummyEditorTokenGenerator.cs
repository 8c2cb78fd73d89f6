using System.ComponentModel.Composition;
using JalleRio.Windows.Desktop.Utils.CEF.Models;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Makes the answers the editor page gets in place of the service's when the program does the work itself.
    /// </summary>
    [InheritedExport]
    public interface IDummyEditorTokenGenerator
    {
        /// <summary>
        /// An opened upload (JSON) whose calls the program answers, for a file kept on this machine.
        /// </summary>
        string GenerateMediaUploadSuccessTokenWithoutConversionJson(EditorMediaUploadFile uploadFile);
    }
}
