/*
 * Code-behind that embeds a Chromium browser showing follow content. When the data context is set,
 * it gets a request handler from the IoC container and gives it the view model's follow HTML. It
 * then puts a new browser, starting at that HTML's URL, into the host. Dispose releases whatever
 * is in the subscriptions list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Caliburn.Micro;
using Lorvino.Desktop.Utils.Cef;
using Lorvino.Desktop.Utils.Interfaces;
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Xilium.CefGlue.WindowsForms;
using Size = System.Windows.Size;
using UserControl = System.Windows.Controls.UserControl;

namespace Lorvino.Desktop.Views
{
  public partial class FollowView : IDisposable
  {
    private readonly List<IDisposable> subscriptions;
    private IFlashFollowCefRequestHandler requestHandler;

    public FollowView()
    {
      InitializeComponent();
      subscriptions = new List<IDisposable>();
    }

    private void FollowView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // This is a direct cast, so a data context of the wrong type throws instead of being
      // skipped. Each change of data context builds a new handler and browser.
      var viewModel = (IFollowViewModel) DataContext;
      IDialogDisplayer dialogDisplayer = IoC.Get<IDialogDisplayer>();
      LorvinoCefContextMenuHandler contextMenuHandler = new LorvinoCefContextMenuHandler(false);
      requestHandler = IoC.Get<IFlashFollowCefRequestHandler>();
      // The handler receives the follow HTML before the browser that uses it is created.
      requestHandler.SetFollowHtml(viewModel.FollowHtml);

      LorvinoCefWebBrowser browser = new CoreCefWebBrowser(requestHandler, dialogDisplayer, contextMenuHandler,
        viewModel.WindowId)
      {
        StartUrl = viewModel.FollowHtml.Url,
        Dock = DockStyle.Fill,
        Padding = new Padding(0)
      };
      BrowserHost.LorvinoCefBrowser = browser;
    }

    public void Dispose()
    {
      subscriptions.DisposeAll();
    }
  }
}
