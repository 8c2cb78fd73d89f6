/*
 * Reports whether an import worked. The error constructor always marks a failure, while the bool
 * constructor leaves Error at its default value, even for new PezFileImportResult(false).
 */
namespace Lorvino.Desktop.Models
{
    public class PezFileImportResult
    {
        public PezFileImportResult(bool success)
        {
            Success = success;
        }

        public PezFileImportResult(PezFileImportError error)
        {
            Success = false;
            Error = error;
        }

        public PezFileImportError Error { get; }

        public bool Success { get; }
    }
}
