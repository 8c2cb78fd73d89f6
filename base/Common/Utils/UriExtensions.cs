/*
 * Extension methods that rebuild a Uri through UriBuilder: one appends escaped query parameters,
 * the other switches the scheme to HTTPS.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Helpers for addresses.
    /// </summary>
    public static class UriExtensions
    {
        /// <summary>
        /// The address with the parameters added to its query.
        /// </summary>
        public static Uri AppendQuery(this Uri uri, IDictionary<string, string> parameters)
        {
            var builder = new UriBuilder(uri);
            // Keys and values are escaped, so the pair "q" and "a b" is added as "q=a%20b".
            string added = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            // The getter's leading "?" is trimmed so that the setter's own "?" is not doubled.
            builder.Query = string.IsNullOrEmpty(builder.Query) || builder.Query == "?" ? added : builder.Query.TrimStart('?') + "&" + added;
            return builder.Uri;
        }

        public static Uri WithHttpsScheme(this Uri uri)
        {
            // A port of -1 drops any explicit port, so the HTTPS default port applies.
            return new UriBuilder(uri) { Scheme = Uri.UriSchemeHttps, Port = -1 }.Uri;
        }
    }
}
