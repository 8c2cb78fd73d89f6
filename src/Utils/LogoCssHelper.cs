using System;
using System.Text.RegularExpressions;

namespace Lorvino.Desktop.Utils
{
    public static class LogoCssHelper
    {
        /// <summary>
        /// Captures the url(...) argument of src inside a Logo { ... } block; group 1 holds the raw
        /// argument.
        /// </summary>
        private const string CssLogoRegex = @"\s*Logo\s*\{[^\}]*\s*src\s*:\s*url\s*\(\s*([^)]+)\s*\)[^\}]*\}";

        /// <summary>
        /// Extracts the logo url from a presentation's css file
        /// </summary>
        /// <param name="cssContent">The content of the css file</param>
        /// <returns>null if regex doesn't match or any error occurs</returns>
        public static string GetLogoUrl(string cssContent)
        {
            try
            {
                // A null cssContent makes Regex.Match throw, and the catch turns that into a null
                // return.
                var match = Regex.Match(cssContent, CssLogoRegex);
                if (match.Success && match.Groups.Count == 2)
                {
                    // Strips surrounding quotes, so url('a.png') and url(a.png) both give a.png.
                    return match.Groups[1].Value.Trim('\'', '"');
                }
            }
            /* ReSharper disable once EmptyGeneralCatchClause */
            catch
            {
            }
            return null;
        }
    }
}
