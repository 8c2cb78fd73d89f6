/*
 * Writes the file content of a multipart upload body into a temporary file in the user cache
 * folder and points the upload record at it, and later deletes that file. Both operations build
 * the path with GetTempFilePath from the record's Id and the extension of its Path. Pointing Path
 * at the temporary file keeps that extension, so a later delete computes the same path.
 */
using System.IO;
using Lorvino.Desktop.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class MediaUploadFileProvider : IMediaUploadFileProvider
    {
        private readonly IFileManager fileManager;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IContentFromMultipartUpload fileContentFromMultipartUpload;
        
        public MediaUploadFileProvider(IFileManager fileManager, 
            IUserStoragePathProvider userStoragePathProvider, 
            IContentFromMultipartUpload fileContentFromMultipartUpload)
        {
            this.fileManager = fileManager;
            this.userStoragePathProvider = userStoragePathProvider;
            this.fileContentFromMultipartUpload = fileContentFromMultipartUpload;
        }

        /// <summary>
        /// Returns false and leaves file.Path unchanged when the body has no file content or the
        /// write fails.
        /// </summary>
        public bool CreateTemporaryFileIfPostDataContainsFileContent(CefPostData postData, EditorMediaUploadFile file, Lid lid)
        {
            var tempFilePath = GetTempFilePath(file, lid);
            var fileContent = fileContentFromMultipartUpload.Get(postData);
            if (fileContent != null && fileManager.WriteFile(tempFilePath, fileContent))
            {
                file.Path = tempFilePath;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when the file is absent, so it can run whether or not a temporary file was
        /// created.
        /// </summary>
        public void DeleteTemporaryFileIfAny(EditorMediaUploadFile file, Lid lid)
        {
            var tempFilePath = GetTempFilePath(file, lid);
            if (fileManager.FileExists(tempFilePath))
            {
                fileManager.DeleteFile(tempFilePath);
            }
        }

        /// <summary>
        /// The lid does not affect the path here. E.g. Id "42" and Path "C:\pics\cat.png" give
        /// "&lt;cache&gt;\42.png", and a Path without an extension gives just "&lt;cache&gt;\42".
        /// </summary>
        public virtual string GetTempFilePath(EditorMediaUploadFile file, Lid lid)
        {
            var tmpStoragePath = userStoragePathProvider.GetCachePath();
            var ext = Path.GetExtension(file.Path);
            return Path.Combine(tmpStoragePath, $"{file.Id}{ext}");
        }
    }
}
