/*
 * A MEF-exported converter that turns every FLV media item of a lorvino into MP4.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Desktop.Interfaces
{
    [InheritedExport]
    public interface ICoreFlvConverter
    {
        /// <summary>
        /// The result maps string keys to the converted upload entities. Progress is reported as
        /// doubles to the observer, and the work can be cancelled through the token.
        /// </summary>
        Task<Dictionary<string, UploadMediaEntity>> ConvertAllToMp4Async(
            LorvinoDescriptor lorvinoDescriptor,
            string lorvinoXmlContent,
            CancellationToken cancellationToken,
            System.IObserver<double> progressObserver);
    }
}
