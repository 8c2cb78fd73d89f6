using JalleRio.Windows.Desktop.Utils.Update;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Checks for, downloads and installs updates of the program.
    /// </summary>
    public interface IApplicationUpdater<TUpdateInfo> where TUpdateInfo : UpdateInfo
    {
    }
}
