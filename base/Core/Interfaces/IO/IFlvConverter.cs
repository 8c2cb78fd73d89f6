using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Media;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace JalleRio.Windows.Core.Interfaces.IO
{
    /// <summary>
    /// Converts FLV videos, which the editor cannot play, to MP4.
    /// </summary>
    [InheritedExport]
    public interface IFlvConverter
    {
        /// <summary>
        /// Uploads the FLV file and has the service convert it; the result names the converted media.
        /// </summary>
        Task<MediaUploadResult> UploadFlvWithConversionAsync(MediaUploadFile uploadFile, CancellationToken cancellationToken, IObserver<double> progressObserver);

        /// <summary>
        /// Has the service convert the FLV file; gives the URL of the MP4 it made. Progress goes from 0 to 1.
        /// </summary>
        Task<string> ConvertToMp4Async(string flvFilePath, CancellationToken cancellationToken, IObserver<double> progressObserver);
    }
}
