/*
 * Holds five presentation counts as plain settable properties, each raising PropertyChanged
 * through Set only when its value actually differs, so a repeated write of the same count causes
 * no view update. The one object stands behind three count interfaces at once, so a count set
 * through one interface is the value read through the others.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The counts of the user's presentations the home screen shows; whoever adds or removes a
    /// presentation changes them.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LorvinoCountDisplayer : PropertyChangedBase, ILorvinoCountDisplayer, ILocalLorvinoCountDisplayer, ISyncedLorvinoCountDisplayer
    {
        /// <summary>
        /// No setter checks its value, so negative counts are kept as given, and nothing here keeps
        /// SyncedLorvinoCount equal to OwnedSyncedLorvinoCount plus SharedSyncedLorvinoCount.
        /// </summary>
        private int numberOfPrezis;
        private int localLorvinoCount;
        private int syncedLorvinoCount;
        private int ownedSyncedLorvinoCount;
        private int sharedSyncedLorvinoCount;

        public int NumberOfPrezis
        {
            get { return this.numberOfPrezis; }
            set { Set(ref this.numberOfPrezis, value); }
        }

        public int LocalLorvinoCount
        {
            get { return this.localLorvinoCount; }
            set { Set(ref this.localLorvinoCount, value); }
        }

        public int SyncedLorvinoCount
        {
            get { return this.syncedLorvinoCount; }
            set { Set(ref this.syncedLorvinoCount, value); }
        }

        public int OwnedSyncedLorvinoCount
        {
            get { return this.ownedSyncedLorvinoCount; }
            set { Set(ref this.ownedSyncedLorvinoCount, value); }
        }

        public int SharedSyncedLorvinoCount
        {
            get { return this.sharedSyncedLorvinoCount; }
            set { Set(ref this.sharedSyncedLorvinoCount, value); }
        }
    }
}
