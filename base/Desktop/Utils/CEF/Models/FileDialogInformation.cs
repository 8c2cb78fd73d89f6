using System.Reactive.Subjects;

namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// A file dialog the page asks for. Whoever shows the dialog sends the chosen paths (null or
    /// empty when cancelled) to SelectedFilesStream and completes it.
    /// </summary>
    public class FileDialogInformation
    {
        public FileDialogInformation()
        {
            this.SelectedFilesStream = new AsyncSubject<string[]>();
        }

        /// <summary>
        /// The dialog's file type filter, e.g. "Images|*.jpg;*.png".
        /// </summary>
        public string Filter { get; set; }

        public bool IsMultipleSelectionEnabled { get; set; }

        /// <summary>
        /// Gives the last paths sent to it once it completes.
        /// </summary>
        public ISubject<string[]> SelectedFilesStream { get; private set; }
    }
}
