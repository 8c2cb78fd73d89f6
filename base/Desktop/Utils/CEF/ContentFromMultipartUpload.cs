/*
 * Extracts the bytes of the first file part from a multipart form request body. Get reads the
 * whole body, takes its first line as the boundary, then walks the parts by byte search: the end
 * of each part's headers, then the next delimiter. A null, malformed or file-less body gives null.
 */
using System;
using System.Text;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Wrappers;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The body's first line is its boundary; the file part is the one whose headers name a file name.
    /// </summary>
    public class ContentFromMultipartUpload : IContentFromMultipartUpload
    {
        private static readonly byte[] HeaderEnd = Encoding.ASCII.GetBytes("\r\n\r\n");

        public byte[] Get(CefPostData postData)
        {
            byte[] body = new CefPostDataWrapper(postData).GetContent();
            int boundaryEnd = body == null ? -1 : IndexOf(body, Encoding.ASCII.GetBytes("\r\n"), 0);
            // The boundary line must start with "--" and hold more than those two bytes. A null
            // body gives -1, and the short-circuit keeps body from being indexed.
            if (boundaryEnd <= 2 || body[0] != '-' || body[1] != '-')
            {
                return null;
            }

            // For "--ab\r\n", boundaryEnd is 4 and the delimiter is "\r\n--ab" (6 bytes). The CRLF
            // before a boundary belongs to the delimiter, so it never ends up in the content.
            byte[] delimiter = new byte[boundaryEnd + 2];
            delimiter[0] = (byte)'\r';
            delimiter[1] = (byte)'\n';
            Array.Copy(body, 0, delimiter, 2, boundaryEnd);

            int partStart = boundaryEnd + 2;
            while (partStart < body.Length)
            {
                int headersEnd = IndexOf(body, HeaderEnd, partStart);
                int partEnd = headersEnd < 0 ? -1 : IndexOf(body, delimiter, headersEnd);
                if (partEnd < 0)
                {
                    return null;
                }

                string headers = Encoding.UTF8.GetString(body, partStart, headersEnd - partStart);
                if (headers.IndexOf("filename=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    int contentStart = headersEnd + HeaderEnd.Length;
                    byte[] content = new byte[partEnd - contentStart];
                    Array.Copy(body, contentStart, content, 0, content.Length);
                    return content;
                }

                // Skips the delimiter and the two bytes that end the boundary line.
                partStart = partEnd + delimiter.Length + 2;
            }

            return null;
        }

        /// <summary>
        /// Naive byte search from start; -1 when the pattern is absent or does not fit.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }

                if (j == pattern.Length)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
