/*
 * Two helpers used by sync commands. RunStepAsync can check a command's cancellation token before
 * starting a step. UploadXmlAsync compresses a presentation's XML and hands it, with its Oid and
 * hash, to the XML service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Core.Interfaces.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    public class LorvinoSyncUtility : ILorvinoSyncUtility
    {
        private readonly ILorvinoXmlService lorvinoXmlService;
        private readonly ICompressionLibrary compressionLibrary;

        public LorvinoSyncUtility(ILorvinoXmlService lorvinoXmlService, ICompressionLibrary compressionLibrary)
        {
            this.lorvinoXmlService = lorvinoXmlService;
            this.compressionLibrary = compressionLibrary;
        }

        public Task RunStepAsync(ISyncCommand command, Func<Task> step, bool throwIfCancellationRequested)
        {
            // Cancellation is checked only before the step starts, and only when the caller asks.
            // Once the step is running, this method does not check again.
            if (throwIfCancellationRequested)
            {
                command.CancellationToken.ThrowIfCancellationRequested();
            }

            return step();
        }

        /// <summary>
        /// The XML goes zlib-compressed, as base64.
        /// </summary>
        public Task<ServiceRequestResult<XmlUploadResult>> UploadXmlAsync(string lorvinoXml, Oid oid, string hash, CancellationToken cancellationToken)
        {
            // A cancelled token throws before the compression work is done. The token is not
            // passed on, so it does not reach the upload call itself.
            cancellationToken.ThrowIfCancellationRequested();
            return this.lorvinoXmlService.UploadLorvinoXmlAsync(oid, this.compressionLibrary.CompressWithZlibAndConvertToBase64(lorvinoXml), hash);
        }
    }
}
