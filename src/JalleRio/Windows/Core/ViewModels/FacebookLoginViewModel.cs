/*
 * Runs a Facebook login dialog. The constructor gives the injected helper a client id and gets the
 * login URL from it once. The view navigates to that URL and reports each navigation through
 * OnNavigatedToFacebookUri. When a navigation reaches the helper's success URI, the dialog closes
 * and one event goes to every subscribed observer. That event is a cancelled event, a failed event
 * when no token or an expired token is parsed, or a success event carrying the token string.
 * Observers register through Subscribe.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
  /// <summary>
  /// Under MEF's shared policy the container hands out a single instance, so the observer list and
  /// the loaded flag live as long as that one instance.
  /// </summary>
  [PartCreationPolicy(CreationPolicy.Shared)]
  public class FacebookLoginViewModel : ScreenBase, IFacebookLoginViewModel
  {
    private const string LorvinoClientId = "YOUR_FACEBOOK_APP_ID";

    private readonly IFacebookLoginHelper facebookLoginHelper;

    private bool facebookLoginPageLoaded;
    private readonly List<IObserver<FacebookLoginEvent>> facebookLoginToLorvinoEventObservers;
    private readonly Uri facebookLoginUri;

    public FacebookLoginViewModel(IFacebookLoginHelper facebookLoginHelper)
    {
      this.facebookLoginHelper = facebookLoginHelper;

      // ClientId is assigned before GetLoginUrl is called. The resulting URL is kept in
      // facebookLoginUri and is not recomputed later.
      facebookLoginHelper.ClientId = LorvinoClientId;
      facebookLoginUri = this.facebookLoginHelper.GetLoginUrl();

      facebookLoginToLorvinoEventObservers = new List<IObserver<FacebookLoginEvent>>();
    }

    public Uri FacebookLoginUri => facebookLoginUri;

    public bool FacebookLoginPageLoaded
    {
      get { return facebookLoginPageLoaded; }
      set
      {
        // Notification is raised only on a real change, so setting the same value twice fires
        // nothing.
        if (value.Equals(facebookLoginPageLoaded)) return;
        facebookLoginPageLoaded = value;
        NotifyOfPropertyChange("FacebookLoginPageLoaded");
      }
    }

    public void OnNavigatedToFacebookUri(Uri uri)
    {
      // Navigations to any page other than the success URI are ignored, including the login form
      // itself.
      if (!facebookLoginHelper.IsAtLoginSuccessUri(uri)) return;

      // The dialog is closed before the result is inspected, so it closes on cancel, failure and
      // success alike.
      CloseFacebookLoginDialog();
      if (facebookLoginHelper.CancelledLogin(uri))
      {
        facebookLoginToLorvinoEventObservers.CallOnNexts(FacebookLoginEvent.CreateCancelledEvent());
        return;
      }
      FacebookAccessToken accessToken = facebookLoginHelper.GetFacebookAccessTokenFrom(uri);
      if (null == accessToken || accessToken.IsExpired)
      {
        facebookLoginToLorvinoEventObservers.CallOnNexts(FacebookLoginEvent.CreateFailedEvent());
        return;
      }
      facebookLoginToLorvinoEventObservers.CallOnNexts(new FacebookLoginEvent(accessToken.Token));
    }

    private void CloseFacebookLoginDialog()
    {
      try
      {
        TryClose();
      }
      catch
      {
        //no need for catcher - we just want to remove the access_token info from the url, even if the view has been closed already
      }
    }

    public void ClearCookies()
    {
      facebookLoginHelper.ClearCookies();
    }

    public IDisposable Subscribe(IObserver<FacebookLoginEvent> observer)
    {
      return facebookLoginToLorvinoEventObservers.SubscribeObserver(observer);
    }
  }
}
