using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Interfaces.IO
{
    /// <summary>
    /// File access that copes with files other processes hold open.
    /// </summary>
    [InheritedExport]
    public interface IRobustFileManager
    {
        Task<string> ReadTextWithoutLockingAsync(string path);

        Task WriteTextFileExclusivelyAsync(string path, string content);
    }
}
