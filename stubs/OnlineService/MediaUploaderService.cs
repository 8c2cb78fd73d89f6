// Stand-in for the online service's media upload (IMediaUploaderService): the media go to its folder.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Media;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Tokens;

namespace OnlineService
{
    /// <summary>
    /// Each upload gets an id and the URL https://content.uploads.example/media/{id}/{file name}, a storage-host URL
    /// that the program's media manager knows, and a file of the stand-in's folder (see OnlineServiceFolder.PathOf)
    /// that the binary downloader serves.
    /// </summary>
    public class MediaUploaderService : IMediaUploaderService
    {
        public const string MediaUrlPrefix = "https://content.uploads.example/media/";

        private readonly string root;

        public MediaUploaderService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<ServiceRequestResult<MediaUploadToken>> InitializeUploadAsync(MediaUploadFile uploadFile)
        {
            string uploadUrl = MediaUrlPrefix + Guid.NewGuid().ToString("N") + "/" + Uri.EscapeDataString(uploadFile.Name);
            return Task.FromResult(ServiceResult.Of(new MediaUploadToken
            {
                UploadUrl = uploadUrl,
                CompletionToken = new MediaUploadCompletionToken { Url = uploadUrl + "/complete" }
            }));
        }

        public Task<ServiceRequestResult<UploadLocationResult>> UploadAsync(MediaUploadFile uploadFile, MediaUploadToken uploadToken, CancellationToken cancellationToken)
        {
            if (!File.Exists(uploadFile.Path))
            {
                return Task.FromResult(ServiceResult.Failed<UploadLocationResult>("file_missing"));
            }

            string path = OnlineServiceFolder.PathOf(this.root, uploadToken.UploadUrl);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(uploadFile.Path, path, true);
            return Task.FromResult(ServiceResult.Of(new UploadLocationResult { Location = uploadToken.UploadUrl }));
        }

        public Task<ServiceRequestResult<T>> FinalizeUploadAsync<T>(MediaUploadFile uploadFile, MediaUploadToken uploadToken) where T : MediaUploadResult, new()
        {
            if (!File.Exists(OnlineServiceFolder.PathOf(this.root, uploadToken.UploadUrl)))
            {
                return Task.FromResult(ServiceResult.Failed<T>("upload_missing"));
            }

            var result = new T
            {
                IsSucceeded = true,
                StatusCode = 200,
                MediaId = new Uri(uploadToken.UploadUrl).Segments[2].TrimEnd('/'),
                MediaUrl = uploadToken.UploadUrl,
                OriginalFileName = uploadFile.Name
            };

            // A file to convert: its conversion starts from the uploaded media (see ConversionService).
            var resultWithConversionToken = result as MediaUploadResultWithConversionToken;
            if (resultWithConversionToken != null)
            {
                resultWithConversionToken.ConversionToken = new MediaConversionToken { Url = uploadToken.UploadUrl };
            }

            return Task.FromResult(ServiceResult.Of(result));
        }
    }
}
