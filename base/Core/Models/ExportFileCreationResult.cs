namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// Whether an export file was written, and why not.
    /// </summary>
    public class ExportFileCreationResult
    {
        public ExportFileCreationResult(bool success)
        {
            Success = success;
        }

        public ExportFileCreationResult(ExportFileCreationError error)
        {
            Success = false;
            Error = error;
        }

        public bool Success { get; }

        public ExportFileCreationError Error { get; }
    }
}
