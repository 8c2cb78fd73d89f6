/*
 * Builds WPF pack URIs for the dialog images in the desktop base assembly. Each property makes a
 * new Uri on every read by joining the component root with an asset path.
 */
using System;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// Addresses of the images the framework's dialogs show.
    /// </summary>
    public static class CommonResources
    {
        /// <summary>
        /// The trailing slash lets each asset path be appended as it stands.
        /// </summary>
        private const string ComponentRoot = "pack://application:,,,/JalleRio.Windows.Desktop.Base;component/";

        public static Uri DialogAllowConversion => new Uri(ComponentRoot + "Assets/Dialogs/DialogAllowConversion.png");

        public static Uri DialogExportWarningIcon => new Uri(ComponentRoot + "Assets/Dialogs/DialogExportWarningIcon.png");

        public static Uri DialogImportWarningIcon => new Uri(ComponentRoot + "Assets/Dialogs/DialogImportWarningIcon.png");

        public static Uri DialogWarningIcon => new Uri(ComponentRoot + "Assets/Dialogs/DialogWarningIcon.png");
    }
}
