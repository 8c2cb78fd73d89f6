using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Computes stable hashes of text, usable as file names.
    /// </summary>
    [InheritedExport]
    public interface IHashProvider
    {
        string CalculateHash(string value);
    }
}
