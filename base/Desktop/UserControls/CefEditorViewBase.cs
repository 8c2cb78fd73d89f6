/*
 * Builds one browser per editor view model. When the DataContext becomes a T, everything built for
 * the previous view model is released, and a request handler, a browser and subscriptions are made
 * for the new one; unloading the view releases them. The subscriptions pass the descriptor to the
 * handler, show or hide the host, run the view model's JavaScript, and hand batches of media
 * uploads to the derived view on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// The view of an editor: hosts the browser made for its view model, with the request handler
    /// answering the page, shows the page while the editor is visible, and passes it the view model's
    /// scripts and the media uploads of the presentation.
    /// </summary>
    public abstract class CefEditorViewBase<T> : UserControl where T : class, ICefEditorViewModel
    {
        /// <summary>
        /// Holds only the upload subscription of the current descriptor; setting its Disposable
        /// disposes the previous one.
        /// </summary>
        private SerialDisposable descriptorSubscription;
        /// <summary>
        /// Starts empty so that a Release that runs before any view model arrives has something to
        /// dispose.
        /// </summary>
        private CompositeDisposable subscriptions = new CompositeDisposable();
        private LorvinoCefWebBrowser browser;

        protected CefEditorViewBase()
        {
            DataContextChanged += (sender, e) =>
            {
                var editorViewModel = e.NewValue as T;
                // A DataContext that is null or is not a T keeps the current browser and
                // subscriptions.
                if (editorViewModel != null)
                {
                    OnViewModelChanged(editorViewModel);
                }
            };
            Unloaded += (sender, e) => Release();
        }

        protected abstract LorvinoCefHost LorvinoHost { get; }

        protected IEditorCefRequestHandler<T> RequestHandler { get; private set; }

        protected abstract LorvinoCefWebBrowser CreateBrowser(T editorViewModel);

        protected abstract void UpdateUploadedMediaEntityReference(UploadMediaEntity uploadedMediaEntity);

        /// <summary>
        /// Hands each upload of a batch on one at a time; a derived view can override this to
        /// handle the batch as a whole.
        /// </summary>
        protected virtual void UpdateUploadedMediaEntityReferences(IDictionary<string, UploadMediaEntity> uploadedMediaEntities)
        {
            foreach (UploadMediaEntity uploadedMediaEntity in uploadedMediaEntities.Values)
            {
                UpdateUploadedMediaEntityReference(uploadedMediaEntity);
            }
        }

        protected virtual void OnViewModelChanged(T editorViewModel)
        {
            Release();
            descriptorSubscription = new SerialDisposable();
            subscriptions = new CompositeDisposable { descriptorSubscription };
            RequestHandler = IoC.Get<IEditorCefRequestHandler<T>>();
            RequestHandler.SetEditorViewModel(editorViewModel);
            browser = CreateBrowser(editorViewModel);
            LorvinoHost.Child = browser;

            // StartWith supplies the current value at once, so the handler and the host's
            // visibility are set before any change is raised.
            AddSubscription(editorViewModel.OnPropertyChanges(x => x.LorvinoDescriptor).StartWith(editorViewModel.LorvinoDescriptor).Subscribe(OnLorvinoDescriptorChanged));
            // Hidden, unlike Collapsed, keeps the host's place in the layout.
            AddSubscription(editorViewModel.OnPropertyChanges(x => x.IsEditorVisible).StartWith(editorViewModel.IsEditorVisible)
                .Subscribe(isVisible => Execute.OnUIThread(() => LorvinoHost.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden)));
            AddSubscription(editorViewModel.JavascriptCalls.Subscribe(call => ExecuteJavascript(call.Code)));
        }

        protected void AddSubscription(IDisposable subscription)
        {
            subscriptions.Add(subscription);
        }

        protected void ExecuteJavascript(string script)
        {
            browser?.ExecuteJavascript(script);
        }

        public void FocusOnContent()
        {
            browser?.Focus();
        }

        /// <summary>
        /// Uploads finishing close together reach the page in one go.
        /// </summary>
        private void OnLorvinoDescriptorChanged(LorvinoDescriptor lorvinoDescriptor)
        {
            RequestHandler.SetLorvinoDescriptor(lorvinoDescriptor);
            if (lorvinoDescriptor == null)
            {
                descriptorSubscription.Disposable = null;
                return;
            }

            IObservable<UploadMediaEntity> uploads = lorvinoDescriptor.LorvinoState.MediaUploaded;
            // Throttle yields an upload only after 500 ms pass with no other upload, and each such
            // yield closes the current buffer. For example, uploads at 0, 200 and 400 ms make one
            // batch of three, which closes at 900 ms.
            descriptorSubscription.Disposable = uploads.Buffer(uploads.Throttle(TimeSpan.FromMilliseconds(500)))
                .Where(batch => batch.Count > 0)
                .Subscribe(batch => Execute.OnUIThread(() =>
                {
                    if (batch.Count == 1)
                    {
                        UpdateUploadedMediaEntityReference(batch[0]);
                        return;
                    }

                    var uploadedMediaEntities = new Dictionary<string, UploadMediaEntity>();
                    foreach (UploadMediaEntity uploadedMediaEntity in batch)
                    {
                        // Because the batch is keyed by object id, a later upload with the same id
                        // replaces an earlier one. Uploads without an id share the empty key, so
                        // only the last of them is kept.
                        uploadedMediaEntities[uploadedMediaEntity.ObjectId ?? string.Empty] = uploadedMediaEntity;
                    }

                    UpdateUploadedMediaEntityReferences(uploadedMediaEntities);
                }));
        }

        private void Release()
        {
            // Subscriptions are disposed first so that no call reaches the handler or the browser
            // while they are being disposed. Any subscription added after this is disposed at
            // once, until the next view model arrives.
            subscriptions.Dispose();
            (RequestHandler as IDisposable)?.Dispose();
            RequestHandler = null;
            if (browser != null)
            {
                // The host lets go of the browser before the browser is disposed.
                LorvinoHost.Child = null;
                browser.Dispose();
                browser = null;
            }
        }
    }
}
