/*
 * The error kinds of a pez import, including a missing asset and cancellation.
 */
namespace Lorvino.Desktop.Models
{
    public enum PezFileImportError
    {
        Unknown,
        AssetNotFoundInRepo,
        Cancel
    }
}
