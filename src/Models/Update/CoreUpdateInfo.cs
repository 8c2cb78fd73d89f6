/*
 * Update information extended with the path of the updater and the update type.
 */
using JalleRio.Windows.Desktop.Utils.Update;

namespace Lorvino.Desktop.Models.Update
{
    public class CoreUpdateInfo : UpdateInfo
    {
        public string UpdaterPath { get; set; }

        public UpdateType UpdateType { get; set; }
    }
}
