using System.IO;
using System.Text;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.Wrappers
{
    /// <summary>
    /// The body of a request as one run of bytes: its elements in order, a file element giving the
    /// content of its file.
    /// </summary>
    public class CefPostDataWrapper
    {
        private readonly CefPostData postData;

        public CefPostDataWrapper(CefPostData postData)
        {
            this.postData = postData;
        }

        /// <summary>
        /// The bytes of the body; null when there is no body.
        /// </summary>
        public byte[] GetContent()
        {
            if (this.postData == null || this.postData.Count == 0)
            {
                return null;
            }

            using (var content = new MemoryStream())
            {
                foreach (CefPostDataElement element in this.postData.GetElements())
                {
                    if (element.ElementType == CefPostDataElementType.Bytes)
                    {
                        byte[] bytes = element.GetBytes();
                        content.Write(bytes, 0, bytes.Length);
                    }
                    else if (element.ElementType == CefPostDataElementType.File && File.Exists(element.GetFile()))
                    {
                        byte[] bytes = File.ReadAllBytes(element.GetFile());
                        content.Write(bytes, 0, bytes.Length);
                    }
                }

                return content.ToArray();
            }
        }

        /// <summary>
        /// The body read as UTF-8 text; null when there is no body.
        /// </summary>
        public string GetContentAsString()
        {
            byte[] content = this.GetContent();
            return content == null ? null : Encoding.UTF8.GetString(content);
        }
    }
}
