/*
 * Code-behind for the Facebook login dialog. Setting the data context binds the view model and
 * navigates the browser to its login URL. Every navigation is then passed back to the view model.
 * The view model's loaded flag is set no earlier than two seconds after navigation starts. Closing
 * the window disposes the timer, clears cookies and resets that flag.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Forms;
using MahApps.Metro.Controls;
using JalleRio.Windows.Desktop.UserControls;
using Lorvino.Desktop.ViewModels.Interfaces;
using static System.TimeSpan;

namespace Lorvino.Desktop.Views
{
  public partial class FacebookLoginView
  {
    private IFacebookLoginViewModel facebookLoginDialogViewModel;
    /// <summary>
    /// Minimum time before the loaded flag is set, counted from the start of navigation.
    /// </summary>
    private static readonly TimeSpan ProgressRingVisibleForMs = FromSeconds(2);
    private Stopwatch loadingWatch;
    private IDisposable progressRingTimer;

    public FacebookLoginView()
    {
      InitializeComponent();
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      facebookLoginDialogViewModel = DataContext as IFacebookLoginViewModel;
      NavigateToFacebookLogin();
    }

    private void NavigateToFacebookLogin()
    {
      loadingWatch = Stopwatch.StartNew();
      Browser.Navigate(facebookLoginDialogViewModel.FacebookLoginUri);
    }

    private void MetroWindow_Closed(object sender, EventArgs e)
    {
      progressRingTimer?.Dispose();
      facebookLoginDialogViewModel.ClearCookies();
      facebookLoginDialogViewModel.FacebookLoginPageLoaded = false;
    }

    private void Browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
    {
      HideProgressRingIfPageIsLoaded(e.Url);
      facebookLoginDialogViewModel.OnNavigatedToFacebookUri(e.Url);
    }

    private void HideProgressRingIfPageIsLoaded(Uri uri)
    {
      // Only the login form page ends the loading phase. Other navigations leave the flag
      // unchanged.
      if (uri.AbsolutePath == "/login.php")
      {
        loadingWatch.Stop();
        // Only the remaining time is waited. If the form loads after 0.5 s the timer fires after
        // 1.5 s, and a negative remainder fires at once.
        progressRingTimer = Observable.Timer(ProgressRingVisibleForMs - loadingWatch.Elapsed)
          .Subscribe(_ => facebookLoginDialogViewModel.FacebookLoginPageLoaded = true);
      }
    }
  }
}
