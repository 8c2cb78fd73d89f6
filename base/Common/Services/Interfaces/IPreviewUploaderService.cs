using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Uploads the preview image of a presentation.
    /// </summary>
    [InheritedExport]
    public interface IPreviewUploaderService
    {
        Task<bool> UploadAsync(Oid oid, byte[] previewContent, CancellationToken cancellationToken);
    }
}
