using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Names the program's folder of data on this machine.
    /// </summary>
    [InheritedExport]
    public interface IStorageIdentifierProvider
    {
        string RootFolderName { get; }
    }
}
