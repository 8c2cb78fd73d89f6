using System;
using System.Text;

namespace JalleRio.Windows.Common.Services
{
    /// <summary>
    /// UTF-8 text to and from base64, as the theme service exchanges theme CSS.
    /// </summary>
    public static class Base64Extensions
    {
        public static string GetUtf8EncodedStringFromBase64String(this string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        public static string GetBase64StringFromUtf8EncodedString(this string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
