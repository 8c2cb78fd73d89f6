/*
 * Holds folders in a list guarded by one lock, and hands out copies of that list so callers can
 * enumerate it without holding the lock. CreateFolder draws random 16-character ids until one is
 * unused. It adds the folder and only then publishes it on FolderAdded, so a subscriber that looks
 * the folder up will find it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Keeps the folders in memory, in the order they were added.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class FolderStore : IFolderStore
    {
        private const int FidLength = 16;

        private readonly IKeyGenerator keyGenerator;
        /// <summary>
        /// Guards the list; every read and write of it takes this lock.
        /// </summary>
        private readonly object foldersLock = new object();
        private readonly List<LorvinoFolder> folders = new List<LorvinoFolder>();
        private readonly Subject<LorvinoFolder> folderAdded = new Subject<LorvinoFolder>();

        public FolderStore(IKeyGenerator keyGenerator)
        {
            this.keyGenerator = keyGenerator;
        }

        public IReadOnlyList<LorvinoFolder> Folders
        {
            get
            {
                lock (this.foldersLock)
                {
                    return this.folders.ToList();
                }
            }
        }

        public IObservable<LorvinoFolder> FolderAdded => this.folderAdded;

        public LorvinoFolder GetFolder(string fid)
        {
            lock (this.foldersLock)
            {
                // Ids are compared with ordinal string equality, so case matters; the result is
                // null when no folder has the id.
                return this.folders.FirstOrDefault(folder => folder.Fid == fid);
            }
        }

        public LorvinoFolder CreateFolder(string name)
        {
            LorvinoFolder folder;
            lock (this.foldersLock)
            {
                string fid;
                do
                {
                    fid = this.keyGenerator.GenerateRandomKey(FidLength);
                }
                while (this.folders.Any(existing => existing.Fid == fid));

                folder = new LorvinoFolder(fid, name);
                this.folders.Add(folder);
            }

            // Raised after the lock is released, so subscribers do not run while holding it.
            this.folderAdded.OnNext(folder);
            return folder;
        }
    }
}
