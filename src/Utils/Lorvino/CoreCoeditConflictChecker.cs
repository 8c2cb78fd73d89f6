/*
 * For a descriptor with co-editing enabled, this code compares the backend's XML version and the
 * local hashes to decide whether the local copy must be uploaded, the online one downloaded, both,
 * or neither. It also moves the descriptor's OnlineVersion up to a newer backend version. After
 * that, a repeat call against an unchanged backend no longer reports a download.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models;

namespace Lorvino.Desktop.Utils.Lorvino
{
    public class CoreCoeditConflictChecker : ICoreCoeditConflictChecker
    {
        private readonly ILorvinoXmlService lorvinoXmlService;

        public CoreCoeditConflictChecker(ILorvinoXmlService lorvinoXmlService)
        {
            this.lorvinoXmlService = lorvinoXmlService;
        }

        public async Task<CoreCoeditConflictState> CheckForOnlineChanges(LorvinoDescriptor lorvinoDescriptor)
        {
            if (lorvinoDescriptor.LorvinoState.IsCoeditEnabled)
            {
                var onlineVersionResult = await lorvinoXmlService.GetOnlineLorvinoXmlVersionAsync(lorvinoDescriptor.Oid);
                // A failed or invalid version request is treated as "nothing newer online", not as
                // an error.
                bool hasNewerVersionInBackend = onlineVersionResult.IsValidResult() && onlineVersionResult.Content.Version > lorvinoDescriptor.OnlineVersion;
                bool hasLocalChanges = lorvinoDescriptor.LorvinoState.SaveNeededByCollabCommand || lorvinoDescriptor.Hash != lorvinoDescriptor.UploadedHash;

                if (hasNewerVersionInBackend)
                {
                    lorvinoDescriptor.OnlineVersion = onlineVersionResult.Content.Version;
                }

                // The two conditions are OR-ed as flags, so a Lorvino with unsaved collaboration
                // edits and a newer backend version reports both upload and download at once.
                return (hasLocalChanges ? CoreCoeditConflictState.UploadOfflineVersion : CoreCoeditConflictState.NoConflict) | (hasNewerVersionInBackend ? CoreCoeditConflictState.DownloadOnlineVersion : CoreCoeditConflictState.NoConflict);
            }

            return CoreCoeditConflictState.NoConflict;
        }
    }
}
