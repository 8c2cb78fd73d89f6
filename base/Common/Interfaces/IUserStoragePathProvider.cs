using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Gives the folders where the signed-in user's data is kept.
    /// </summary>
    [InheritedExport]
    public interface IUserStoragePathProvider
    {
    }
}
