/*
 * Holds the outcome of a login attempt. The public constructor builds a success carrying a token,
 * and the two factories build a failure or a cancellation with a null token.
 */
namespace Lorvino.Desktop.Models
{
    public class FacebookLoginEvent
    {
        private FacebookLoginEvent()
        {
        }

        public FacebookLoginEvent(string accessToken)
        {
            AccessToken = accessToken;
            Success = true;
        }

        public static FacebookLoginEvent CreateFailedEvent()
        {
            return new FacebookLoginEvent { Success = false };
        }

        /// <summary>
        /// Success stays false here as well, so callers must test Cancelled to tell a cancel apart
        /// from a failure.
        /// </summary>
        public static FacebookLoginEvent CreateCancelledEvent()
        {
            return new FacebookLoginEvent { Cancelled = true };
        }

        public string AccessToken { get; }

        public bool Success { get; private set; }


        public bool Cancelled { get; private set; }
    }
}
