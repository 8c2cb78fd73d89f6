using System;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// An access token read from the Facebook login redirect.
    /// </summary>
    public class FacebookAccessToken
    {
        public FacebookAccessToken(string token, DateTime expiresAtUtc)
        {
            Token = token;
            ExpiresAtUtc = expiresAtUtc;
        }

        public string Token { get; }

        public DateTime ExpiresAtUtc { get; }

        public bool IsExpired => string.IsNullOrEmpty(Token) || ExpiresAtUtc <= DateTime.UtcNow;
    }
}
