using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// The steps the sync commands share.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoSyncUtility
    {
        /// <summary>
        /// Runs one step of the command; when asked, a cancelled command stops before the step.
        /// </summary>
        Task RunStepAsync(ISyncCommand command, Func<Task> step, bool throwIfCancellationRequested);

        /// <summary>
        /// Uploads the content XML with its hash; the result holds the new online version.
        /// </summary>
        Task<ServiceRequestResult<XmlUploadResult>> UploadXmlAsync(string lorvinoXml, Oid oid, string hash, CancellationToken cancellationToken);
    }
}
