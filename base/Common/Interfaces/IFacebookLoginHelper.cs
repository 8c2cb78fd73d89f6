using System;
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Builds the Facebook login address and reads the access token from its redirect.
    /// </summary>
    [InheritedExport]
    public interface IFacebookLoginHelper
    {
        string ClientId { get; set; }

        Uri GetLoginUrl();

        bool IsAtLoginSuccessUri(Uri uri);

        bool CancelledLogin(Uri uri);

        FacebookAccessToken GetFacebookAccessTokenFrom(Uri uri);

        void ClearCookies();
    }
}
