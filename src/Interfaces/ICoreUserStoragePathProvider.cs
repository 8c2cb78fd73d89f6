/*
 * Extends the storage path provider with the folder for downloaded updates and a download path for
 * each updater version.
 */
using System;
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Desktop.Interfaces
{
    public interface ICoreUserStoragePathProvider : IUserStoragePathProvider
    {
        string UpdateDownloadFolder { get; }

        string GetUpdaterDownloadPath(Version updaterVersion);
    }
}
