// Stand-in for the online service's FLV to MP4 conversion (IFlvConverter): the video is handed back as it is, under a converted URL.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Media;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Core.Interfaces.IO;

namespace OnlineService
{
    /// <summary>
    /// The converted video is a file of the stand-in's folder under ConversionService.ConvertedUrlPrefix, with a new
    /// id and ".mp4"; the conversion is done at once.
    /// </summary>
    public class FlvConverter : IFlvConverter
    {
        private readonly string root;

        public FlvConverter()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public async Task<MediaUploadResult> UploadFlvWithConversionAsync(MediaUploadFile uploadFile, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            string url = await this.ConvertToMp4Async(uploadFile.Path, cancellationToken, progressObserver);
            return new MediaUploadResult
            {
                IsSucceeded = true,
                StatusCode = 200,
                MediaId = Path.GetFileNameWithoutExtension(url),
                MediaUrl = url,
                MimeType = "video/mp4",
                OriginalFileName = uploadFile.Name
            };
        }

        public Task<string> ConvertToMp4Async(string flvFilePath, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            cancellationToken.ThrowIfCancellationRequested();
            string url = ConversionService.ConvertedUrlPrefix + Guid.NewGuid().ToString("N") + ".mp4";
            string path = OnlineServiceFolder.PathOf(this.root, url);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(flvFilePath, path);
            progressObserver.OnNext(1);
            return Task.FromResult(url);
        }
    }
}
