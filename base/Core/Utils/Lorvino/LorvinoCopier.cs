/*
 * Two public entry points differ only in the title and in whether the copy is flagged for upload.
 * MakeASyncedCopyAsync uses the localized "copy of" form of the original title, and MakeACopyAsync
 * uses a title from the caller. MakeCopyAsync copies the files first, then builds the descriptor
 * and saves it through the store. Only after a successful save does it update the list and the
 * counters. A failed step before that returns null and leaves the list and counters untouched.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Copies the presentation's folder in the store under a new Lid (its content file renamed after it) and
    /// adds the copy's descriptor to the store, with the title given and no online identity; its card goes first in the
    /// list and its counters go up.
    /// </summary>
    public class LorvinoCopier : ILorvinoCopier
    {
        private readonly ILorvinoStore lorvinoStore;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IFileManager fileManager;
        private readonly ISerializationHelper serializationHelper;
        private readonly IStructuredLogging structuredLogging;
        private readonly I18n i18n;
        private readonly ILorvinoListViewModel lorvinoListViewModel;
        private readonly ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer;
        private readonly ILocalLorvinoCountDisplayer localLorvinoCountDisplayer;
        private readonly ILorvinoCountDisplayer lorvinoCountDisplayer;
        private readonly IPreferencesDataStorage preferencesDataStorage;

        public LorvinoCopier(ILorvinoStore lorvinoStore, IUserStoragePathProvider userStoragePathProvider, IFileManager fileManager,
            ISerializationHelper serializationHelper, IStructuredLogging structuredLogging, I18n i18n, ILorvinoListViewModel lorvinoListViewModel,
            ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer, ILocalLorvinoCountDisplayer localLorvinoCountDisplayer,
            ILorvinoCountDisplayer lorvinoCountDisplayer, IPreferencesDataStorage preferencesDataStorage)
        {
            this.lorvinoStore = lorvinoStore;
            this.userStoragePathProvider = userStoragePathProvider;
            this.fileManager = fileManager;
            this.serializationHelper = serializationHelper;
            this.structuredLogging = structuredLogging;
            this.i18n = i18n;
            this.lorvinoListViewModel = lorvinoListViewModel;
            this.syncedLorvinoCountDisplayer = syncedLorvinoCountDisplayer;
            this.localLorvinoCountDisplayer = localLorvinoCountDisplayer;
            this.lorvinoCountDisplayer = lorvinoCountDisplayer;
            this.preferencesDataStorage = preferencesDataStorage;
        }

        public Task<LorvinoDescriptor> MakeASyncedCopyAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            return MakeCopyAsync(lorvinoDescriptor, this.i18n.CopyOf(lorvinoDescriptor.Title).Value, true);
        }

        public Task<LorvinoDescriptor> MakeACopyAsync(LorvinoDescriptor lorvinoDescriptor, string title)
        {
            return MakeCopyAsync(lorvinoDescriptor, title, false);
        }

        private async Task<LorvinoDescriptor> MakeCopyAsync(LorvinoDescriptor lorvinoDescriptor, string title, bool synced)
        {
            // The new Lid is free both in the store and on disk, so the copy's folder does not
            // clash with an existing one.
            var lid = this.lorvinoStore.GenerateNewUniqueLid();
            var copyFolder = this.userStoragePathProvider.GetLorvinoFilesRootPath(lid);
            try
            {
                this.fileManager.CopyFolderContentWithExceptions(this.userStoragePathProvider.GetLorvinoFilesRootPath(lorvinoDescriptor.Lid), copyFolder);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                // An I/O or access error stops the copy: what was copied so far is deleted with
                // its subfolders, and the caller gets null. Other exceptions propagate.
                this.structuredLogging.LogException(exception);
                this.fileManager.DeleteFolder(copyFolder, true);
                return null;
            }

            // The store reads content from a file named after the Lid, so the copied content file
            // is renamed to the new Lid.
            this.fileManager.MoveFile(Path.Combine(copyFolder, lorvinoDescriptor.Lid.Value + ".xml"), Path.Combine(copyFolder, lid.Value + ".xml"));

            // A serialize and deserialize round trip gives a new descriptor object, so changes
            // made to the copy leave the original as it was.
            var copy = this.serializationHelper.Deserialize<LorvinoDescriptor>(this.serializationHelper.Serialize(lorvinoDescriptor));
            copy.FixInvalidMakeACopyResult(lid, title);
            // A synced copy is uploaded as a new online presentation by the next sync.
            copy.ForceSynchronization = synced;

            // On a failed save, null is returned before the list and the counters change.
            if (!await this.lorvinoStore.AddAndSaveLorvinoDescriptorAsync(copy))
            {
                return null;
            }

            this.lorvinoListViewModel.InsertLorvinoDescriptorToBeginning(copy);
            // The total always grows by one. Then either the local count grows, or the synced
            // count grows along with the owned count when the signed-in user owns the copy. With
            // no signed-in user, the owner check gets null.
            this.lorvinoCountDisplayer.NumberOfPrezis++;
            if (copy.IsLocal())
            {
                this.localLorvinoCountDisplayer.LocalLorvinoCount++;
            }
            else
            {
                this.syncedLorvinoCountDisplayer.SyncedLorvinoCount++;
                if (copy.IsOwnedBy(this.preferencesDataStorage.UserAccount?.UserId))
                {
                    this.syncedLorvinoCountDisplayer.OwnedSyncedLorvinoCount++;
                }
            }

            return copy;
        }
    }
}
