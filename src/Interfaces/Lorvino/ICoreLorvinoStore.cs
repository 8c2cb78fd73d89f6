/*
 * Extends the lorvino store with a save after upload that records the uploaded version and the xml
 * hash, and reports success.
 */
using System.Threading.Tasks;
using Lorvino.Desktop.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Desktop.Interfaces.Lorvino
{
    public interface ICoreLorvinoStore : ILorvinoStore
    {
        Task<bool> SaveLorvinoDescriptorAfterUploadAsync(LorvinoDescriptor lorvinoDescriptor, uint uploadedLorvinoVersion, string lorvinoXmlHash);
    }
}
