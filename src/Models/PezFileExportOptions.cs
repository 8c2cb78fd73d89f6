/*
 * Export options that add one flag, telling the exporter whether to go on when some contents are
 * missing. The descriptor, file name and extension go straight to the base constructor.
 */
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Desktop.Models
{
    public class PezFileExportOptions : LorvinoFileExportOptions
    {
        public PezFileExportOptions(LorvinoDescriptor lorvinoDescriptor, string fileName, string extension, bool ignoringMissingContents) : base(lorvinoDescriptor, fileName, extension)
        {
            IsIgnoringMissingContents = ignoringMissingContents;
        }

        public bool IsIgnoringMissingContents { get; }
    }
}
