using System;
using JalleRio.Windows.Common.Interfaces.Media;
using JalleRio.Windows.Common.Services.Models.Tokens;

namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// A media file the editor page is uploading, known to the program by a new id.
    /// </summary>
    public class EditorMediaUploadFile : MediaUploadFile
    {
        public EditorMediaUploadFile()
        {
            this.Id = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 32 hexadecimal digits, as the page's upload URLs carry it.
        /// </summary>
        public string Id { get; private set; }

        public string MimeType { get; set; }

        /// <summary>
        /// Whether the service has to convert the file before the editor can show it.
        /// </summary>
        public bool IsConversionNeeded { get; set; }

        /// <summary>
        /// The URL the page shows the media by.
        /// </summary>
        public string MediaUrl { get; set; }

        /// <summary>
        /// The upload the service opened for the file; null while none is.
        /// </summary>
        public MediaUploadToken UploadToken { get; set; }
    }
}
