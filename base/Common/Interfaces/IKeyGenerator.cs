using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Generates random keys and presentation hashes.
    /// </summary>
    [InheritedExport]
    public interface IKeyGenerator
    {
        string GenerateRandomKey(int length);

        string GenerateNewLorvinoHash(IEnumerable<string> previousHashes);
    }
}
