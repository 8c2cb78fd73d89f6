// Stand-in for the online service's media conversion (IConversionService): a job hands the file back as it is, under a converted URL, and is done at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Tokens;
using Newtonsoft.Json.Linq;

namespace OnlineService
{
    /// <summary>
    /// A job copies the media its start names into the folder of converted media, named by the job's id; its tokens
    /// are URLs carrying that id.
    /// </summary>
    public class ConversionService : IConversionService
    {
        /// <summary>
        /// The converted media, files of the stand-in's folder (see OnlineServiceFolder.PathOf).
        /// </summary>
        public const string ConvertedUrlPrefix = "https://content.uploads.example/converted/";

        private const string JobUrlPrefix = "https://conversion.lorvino.com/jobs/";

        private readonly string root;

        public ConversionService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        /// <summary>
        /// The body names the media by its URL: {"url": "..."}.
        /// </summary>
        public Task<ServiceRequestResult<MediaConversionInitResult>> StartConversionAsync(byte[] content)
        {
            return Task.FromResult(this.Start((string)JObject.Parse(Encoding.UTF8.GetString(content))["url"]));
        }

        /// <summary>
        /// The token of an upload is the URL of the uploaded media.
        /// </summary>
        public Task<ServiceRequestResult<MediaConversionInitResult>> StartConversionAsync(MediaConversionToken conversionToken, byte[] content)
        {
            return Task.FromResult(this.Start(conversionToken.Url));
        }

        public Task<ServiceRequestResult<MediaConversionProgressResult>> CheckConversionAsync(MediaConversionToken conversionStatusToken, CancellationToken cancellationToken)
        {
            string jobId = JobIdOf(conversionStatusToken);
            return Task.FromResult(this.FindConverted(jobId) == null
                ? ServiceResult.Failed<MediaConversionProgressResult>("job_missing")
                : ServiceResult.Of(new MediaConversionProgressResult
                {
                    Progress = 100,
                    ConversionFinishedToken = new MediaConversionToken { Url = JobUrlPrefix + jobId + "/result" }
                }));
        }

        public Task<ServiceRequestResult<MediaConversionFinishResult>> FinishConversionAsync(MediaConversionToken conversionFinishedToken, IDictionary<string, string> formData)
        {
            string jobId = JobIdOf(conversionFinishedToken);
            string converted = this.FindConverted(jobId);
            return Task.FromResult(converted == null
                ? ServiceResult.Failed<MediaConversionFinishResult>("job_missing")
                : ServiceResult.Of(new MediaConversionFinishResult
                {
                    MediaEntries = new[]
                    {
                        new MediaUploadResult { IsSucceeded = true, StatusCode = 200, MediaId = jobId, MediaUrl = ConvertedUrlPrefix + Path.GetFileName(converted) }
                    }
                }));
        }

        private ServiceRequestResult<MediaConversionInitResult> Start(string mediaUrl)
        {
            string source = mediaUrl == null ? null : OnlineServiceFolder.PathOf(this.root, mediaUrl);
            if (source == null || !File.Exists(source))
            {
                return ServiceResult.Failed<MediaConversionInitResult>("media_missing");
            }

            string jobId = Guid.NewGuid().ToString("N");
            string converted = OnlineServiceFolder.PathOf(this.root, ConvertedUrlPrefix + jobId + Path.GetExtension(source));
            Directory.CreateDirectory(Path.GetDirectoryName(converted));
            File.Copy(source, converted);
            return ServiceResult.Of(new MediaConversionInitResult
            {
                JobId = jobId,
                ConversionStatusToken = new MediaConversionToken { Url = JobUrlPrefix + jobId }
            });
        }

        private string FindConverted(string jobId)
        {
            string folder = OnlineServiceFolder.PathOf(this.root, ConvertedUrlPrefix);
            return Directory.Exists(folder) ? Directory.GetFiles(folder, jobId + ".*").FirstOrDefault() : null;
        }

        private static string JobIdOf(MediaConversionToken token)
        {
            return new Uri(token.Url).Segments[2].TrimEnd('/');
        }
    }
}
