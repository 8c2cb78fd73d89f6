using System;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers the requests of one browser, through its ordered loaders.
    /// </summary>
    public interface ICefResourceHandler
    {
        IObservable<FileDialogInformation> FileDialogRequested { get; }

        IObservable<KeyboardHandlingType> KeyboardHandlingChangeRequested { get; }

        /// <summary>
        /// Whether a request is being answered.
        /// </summary>
        bool IsProcessing { get; }

        void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor);

        void SetOpeningMode(LorvinoOpeningMode openingMode);

        /// <summary>
        /// True for a request answered here, false for one left to the network.
        /// </summary>
        bool IsFilteringRequest(CefRequest request);

        /// <summary>
        /// A handler for one more request, sharing this one's loaders.
        /// </summary>
        CefResourceHandler Clone();

        /// <summary>
        /// Asks for disposal once no request is being answered any more.
        /// </summary>
        void SignalDisposeRequested();
    }
}
