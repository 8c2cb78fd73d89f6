using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Tokens;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's media conversion: start a job, check it, collect its result.
    /// </summary>
    [InheritedExport]
    public interface IConversionService
    {
        /// <summary>
        /// Starts converting the media the request body (the page's job description) names.
        /// </summary>
        Task<ServiceRequestResult<MediaConversionInitResult>> StartConversionAsync(byte[] content);

        /// <summary>
        /// Starts converting an uploaded file, through the token its upload gave.
        /// </summary>
        Task<ServiceRequestResult<MediaConversionInitResult>> StartConversionAsync(MediaConversionToken conversionToken, byte[] content);

        Task<ServiceRequestResult<MediaConversionProgressResult>> CheckConversionAsync(MediaConversionToken conversionStatusToken, CancellationToken cancellationToken);

        Task<ServiceRequestResult<MediaConversionFinishResult>> FinishConversionAsync(MediaConversionToken conversionFinishedToken, IDictionary<string, string> formData);
    }
}
