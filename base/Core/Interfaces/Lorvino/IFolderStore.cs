using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// The folders the signed-in user files synced presentations in.
    /// </summary>
    [InheritedExport]
    public interface IFolderStore
    {
        IReadOnlyList<LorvinoFolder> Folders { get; }

        /// <summary>
        /// Each folder when it is added.
        /// </summary>
        IObservable<LorvinoFolder> FolderAdded { get; }

        /// <summary>
        /// The folder with the id; null when there is none.
        /// </summary>
        LorvinoFolder GetFolder(string fid);

        /// <summary>
        /// Adds a new folder with the name and a new id.
        /// </summary>
        LorvinoFolder CreateFolder(string name);
    }
}
