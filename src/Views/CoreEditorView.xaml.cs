/*
 * Code-behind for the editor view, which hosts an embedded Chromium browser for one Lorvino.
 * CreateBrowser points the browser at the online edit page, using the descriptor's Oid when it is
 * not null and the Lid otherwise. When the view model changes, its opening-mode notifications are
 * routed to the request handler. Uploaded media are reported to the page one at a time, each by a
 * JavaScript call on its main object. The batch overload does nothing.
 */
using Caliburn.Micro;
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.UserControls;
using JalleRio.Windows.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows.Controls;
using JalleRio.Windows.Core.Reporters.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Desktop.Utils.Cef;

namespace Lorvino.Desktop.Views
{
  public partial class CoreEditorView
  {
    public CoreEditorView()
    {
      InitializeComponent();
    }

    protected override LorvinoCefHost LorvinoHost => LorvinoCefHost;

    protected override void OnViewModelChanged(ICoreEditorViewModel editorViewModel)
    {
      base.OnViewModelChanged(editorViewModel);
      AddSubscription(editorViewModel.Subscribe(RequestHandler.SetOpeningMode));
    }

    protected override LorvinoCefWebBrowser CreateBrowser(ICoreEditorViewModel editorViewModel)
    {
      IDialogDisplayer dialogDisplayer = IoC.Get<IDialogDisplayer>();
      LorvinoCefContextMenuHandler contextMenuHandler = new LorvinoCefContextMenuHandler();

      var lorvinoDescriptor = editorViewModel.LorvinoDescriptor;

      return new CoreCefWebBrowser(RequestHandler, dialogDisplayer, contextMenuHandler, editorViewModel.WindowId)
      {
        StartUrl = string.Format("https://lorvino.com/{0}/edit/", (object)lorvinoDescriptor.Oid ?? lorvinoDescriptor.Lid),
        Dock = System.Windows.Forms.DockStyle.Fill,
        Padding = new System.Windows.Forms.Padding(0)
      };
    }

    protected override void UpdateUploadedMediaEntityReferences(IDictionary<string, UploadMediaEntity> uploadedMediaEntities)
    {
      // no-op, as async downloading of new uploaded assets is feature in dev
    }

    protected override void UpdateUploadedMediaEntityReference(UploadMediaEntity uploadedMediaEntity)
    {
      string methodName = GetUpdateAssetJavascriptMethodName(uploadedMediaEntity.MediaType);

      // Media types with no page method are skipped without error.
      if (null == methodName) return;

      // Each argument is single-quoted. For example, an ObjectId of a'b is emitted as 'a\'b', so
      // the quote cannot end the string literal.
      string script = string.Format("document['main'].{0}('{1}','{2}','{3}');",
        methodName, EscapeJavascriptString(uploadedMediaEntity.ObjectId),
        EscapeJavascriptString(uploadedMediaEntity.ResourceId), EscapeJavascriptString(uploadedMediaEntity.Url));

      ExecuteJavascript(script);
    }

    private static string EscapeJavascriptString(object value)
    {
      // Backslashes are escaped first, so the backslashes added later for quotes and line breaks
      // are not doubled again. Convert.ToString turns null into an empty string.
      return Convert.ToString(value)
        .Replace("\\", "\\\\")
        .Replace("'", "\\'")
        .Replace("\r", "\\r")
        .Replace("\n", "\\n");
    }

    private string GetUpdateAssetJavascriptMethodName(MediaType mediaType)
    {
      switch (mediaType)
      {
        // Images and videos share one page method. Only the four listed types map to a method.
        case MediaType.Image:
        case MediaType.Video:
          return "updateImageOrVideo";
        case MediaType.Audio:
          return "updateAudio";
        case MediaType.Logo:
          return "updateLogo";
        default:
          return null;
      }
    }
  }
}
