using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Runtime.InteropServices;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// The Facebook login dialog of the browser flow: the dialog redirects to the login success page with the
    /// access token in the address's fragment, or with an error in its query when the user declined.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class FacebookLoginHelper : IFacebookLoginHelper
    {
        private const string LoginDialogUrl = "https://www.facebook.com/dialog/oauth";
        private const string LoginSuccessUrl = "https://www.facebook.com/connect/login_success.html";
        private const int InternetOptionEndBrowserSession = 42;

        public string ClientId { get; set; }

        public Uri GetLoginUrl()
        {
            return new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "{0}?client_id={1}&redirect_uri={2}&response_type=token&scope=email&display=popup",
                LoginDialogUrl,
                Uri.EscapeDataString(ClientId ?? string.Empty),
                Uri.EscapeDataString(LoginSuccessUrl)));
        }

        public bool IsAtLoginSuccessUri(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri
                && string.Equals(uri.GetLeftPart(UriPartial.Path), LoginSuccessUrl, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The user declined: the redirect carries an error and no token.
        /// </summary>
        public bool CancelledLogin(Uri uri)
        {
            var query = ParseParameters(uri?.Query);
            var fragment = ParseParameters(uri?.Fragment);
            return (query.ContainsKey("error") || fragment.ContainsKey("error")) && !fragment.ContainsKey("access_token");
        }

        /// <summary>
        /// The token of the redirect, expiring after the seconds it gives (a token without them lasts an hour);
        /// null when the redirect has none.
        /// </summary>
        public FacebookAccessToken GetFacebookAccessTokenFrom(Uri uri)
        {
            var fragment = ParseParameters(uri?.Fragment);
            string token;
            if (!fragment.TryGetValue("access_token", out token) || string.IsNullOrEmpty(token))
            {
                return null;
            }

            string expiresIn;
            int seconds;
            if (!fragment.TryGetValue("expires_in", out expiresIn) || !int.TryParse(expiresIn, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
            {
                seconds = 3600;
            }

            return new FacebookAccessToken(token, DateTime.UtcNow.AddSeconds(seconds));
        }

        /// <summary>
        /// Ends the browser session of the login dialog's browser, which drops its session cookies, so the next
        /// login starts signed out of Facebook.
        /// </summary>
        public void ClearCookies()
        {
            InternetSetOption(IntPtr.Zero, InternetOptionEndBrowserSession, IntPtr.Zero, 0);
        }

        private static Dictionary<string, string> ParseParameters(string parameters)
        {
            var result = new Dictionary<string, string>(StringComparer.Ordinal);
            if (string.IsNullOrEmpty(parameters))
            {
                return result;
            }

            foreach (string pair in parameters.TrimStart('?', '#').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = pair.IndexOf('=');
                string name = Uri.UnescapeDataString(separator < 0 ? pair : pair.Substring(0, separator));
                string value = separator < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(separator + 1).Replace('+', ' '));
                result[name] = value;
            }

            return result;
        }

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr internet, int option, IntPtr buffer, int bufferLength);
    }
}
