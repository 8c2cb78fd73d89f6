using System;
using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The editor of one presentation, hosted in the browser engine. Its observers learn how the
    /// presentation is to be opened; the scripts it is given go to the page through JavascriptCalls.
    /// </summary>
    [InheritedExport]
    public interface ICefEditorViewModel : IChildViewModel, IObservable<LorvinoOpeningMode>, IObserver<LorvinoOpeningMode>, IObserver<JavascriptCall>
    {
        LorvinoDescriptor LorvinoDescriptor { get; set; }

        EditorDisplayState EditorDisplayState { get; set; }

        /// <summary>
        /// The state that opens the presentation's local copy in the editor.
        /// </summary>
        EditorDisplayState LorvinoLoadingDisplayState { get; }

        bool IsEditorVisible { get; }

        IObservable<JavascriptCall> JavascriptCalls { get; }

        /// <summary>
        /// Asked to open the presentation again, e.g. to present it, while the editor is open.
        /// </summary>
        void HandleEditorOpenRequest(LorvinoOpeningMode openingMode);

        void ReloadEditor();

        /// <summary>
        /// Runs the action once the presentation has been downloaded and can be loaded.
        /// </summary>
        void SubscribeToLorvinoDescriptorForDownloadAndLoadStatus(Action onDownloaded);

        /// <summary>
        /// Runs the action once the presentation's local changes have been uploaded.
        /// </summary>
        void SubscribeToLorvinoDescriptorForUploadStatus(Action onUploaded);

        void TryClose(bool? dialogResult = null);
    }
}
