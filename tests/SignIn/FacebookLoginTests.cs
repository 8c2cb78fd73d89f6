/*
 * Checks how FacebookLoginViewModel reacts to pages loaded in its login browser. A success
 * redirect with an access_token fragment gives one successful event that carries the token. A
 * redirect with error=access_denied gives one cancelled event, and any other page gives no event.
 * Observer forwards each event into a list so the tests can count and inspect them.
 */
using System;
using System.Collections.Generic;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Models;
using Xunit;

namespace Lorvino.Desktop.Tests.SignIn
{
    public class FacebookLoginTests
    {
        [Fact]
        public void SuccessRedirect_HandsTheAccessTokenOn()
        {
            var events = new List<FacebookLoginEvent>();
            var dialog = new FacebookLoginViewModel(new FacebookLoginHelper());
            dialog.Subscribe(new Observer(events.Add));

            // The token sits in the fragment after '#', and the expires_in value follows it.
            dialog.OnNavigatedToFacebookUri(new Uri("https://www.facebook.com/connect/login_success.html#access_token=token-of-ada&expires_in=5183999"));

            Assert.True(Assert.Single(events).Success);
            Assert.Equal("token-of-ada", events[0].AccessToken);
        }

        [Fact]
        public void DeclinedRedirect_IsACancel()
        {
            var events = new List<FacebookLoginEvent>();
            var dialog = new FacebookLoginViewModel(new FacebookLoginHelper());
            dialog.Subscribe(new Observer(events.Add));

            // The same success page, but with an error in the query string and no fragment.
            dialog.OnNavigatedToFacebookUri(new Uri("https://www.facebook.com/connect/login_success.html?error=access_denied&error_reason=user_denied"));

            Assert.True(Assert.Single(events).Cancelled);
        }

        [Fact]
        public void OtherPages_AreIgnored()
        {
            var events = new List<FacebookLoginEvent>();
            var dialog = new FacebookLoginViewModel(new FacebookLoginHelper());
            dialog.Subscribe(new Observer(events.Add));

            dialog.OnNavigatedToFacebookUri(new Uri("https://www.facebook.com/login.php?skip_api_login=1"));

            Assert.Empty(events);
            // The login URI the view model exposes starts at the OAuth dialog with a client_id
            // parameter.
            Assert.StartsWith("https://www.facebook.com/dialog/oauth?client_id=", dialog.FacebookLoginUri.AbsoluteUri);
        }

        /// <summary>
        /// Forwards only OnNext into the given action; completion and errors are ignored.
        /// </summary>
        private class Observer : IObserver<FacebookLoginEvent>
        {
            private readonly Action<FacebookLoginEvent> onNext;

            public Observer(Action<FacebookLoginEvent> onNext)
            {
                this.onNext = onNext;
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }

            public void OnNext(FacebookLoginEvent value)
            {
                this.onNext(value);
            }
        }
    }
}
