/*
 * Holds what one export needs: the presentation's descriptor and the file name and extension to
 * write under, all fixed at construction.
 */
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// What to export and where to.
    /// </summary>
    public class LorvinoFileExportOptions
    {
        /// <summary>
        /// Each argument is stored as given, with no null or format checks.
        /// </summary>
        public LorvinoFileExportOptions(LorvinoDescriptor lorvinoDescriptor, string fileName, string extension)
        {
            LorvinoDescriptor = lorvinoDescriptor;
            FileName = fileName;
            Extension = extension;
        }

        public LorvinoDescriptor LorvinoDescriptor { get; }

        public string FileName { get; }

        public string Extension { get; }
    }
}
