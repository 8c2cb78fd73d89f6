using System;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Models;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Receives the requests of one browser and hands them to its resource handler.
    /// </summary>
    public interface ICefRequestHandler
    {
        /// <summary>
        /// The file dialogs the page asks for; the dialog's result goes to the information's SelectedFilesStream.
        /// </summary>
        IObservable<FileDialogInformation> FileDialogRequested { get; }

        void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor);

        void SetOpeningMode(LorvinoOpeningMode openingMode);
    }
}
