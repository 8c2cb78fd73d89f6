using System;

namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// A version of the program that is installed or offered.
    /// </summary>
    public class UpdateInfo
    {
        public Version InstalledVersion { get; set; }

        public Version UpdateVersion { get; set; }
    }
}
