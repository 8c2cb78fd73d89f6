using System;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Hands each request the resource handler filters to a clone of it, and leaves the others to the
    /// network; the editor's settings go to the resource handler.
    /// </summary>
    public abstract class BaseCefRequestHandler : CefRequestHandler, ICefRequestHandler, IDisposable
    {
        private readonly ICefResourceHandler resourceHandler;

        protected BaseCefRequestHandler(ICefResourceHandler resourceHandler)
        {
            this.resourceHandler = resourceHandler;
        }

        public IObservable<FileDialogInformation> FileDialogRequested
        {
            get { return this.resourceHandler.FileDialogRequested; }
        }

        public void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            this.resourceHandler.SetLorvinoDescriptor(lorvinoDescriptor);
        }

        public void SetOpeningMode(LorvinoOpeningMode openingMode)
        {
            this.resourceHandler.SetOpeningMode(openingMode);
        }

        /// <summary>
        /// The resource handler is disposed once the requests it is answering are answered.
        /// </summary>
        public virtual void Dispose()
        {
            this.resourceHandler.SignalDisposeRequested();
        }

        protected override CefResourceHandler GetResourceHandler(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            return this.resourceHandler.IsFilteringRequest(request) ? this.resourceHandler.Clone() : null;
        }
    }
}
