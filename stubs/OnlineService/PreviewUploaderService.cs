// Stand-in for the online service's preview upload (IPreviewUploaderService), kept with the presentation in its folder.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;

namespace OnlineService
{
    public class PreviewUploaderService : IPreviewUploaderService
    {
        private readonly string root;

        public PreviewUploaderService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        /// <summary>
        /// False when the account has no presentation with the Oid.
        /// </summary>
        public Task<bool> UploadAsync(Oid oid, byte[] previewContent, CancellationToken cancellationToken)
        {
            if (PresentationRecord.Change(this.root, records => PresentationRecord.Find(records, oid)) == null)
            {
                return Task.FromResult(false);
            }

            Directory.CreateDirectory(PresentationRecord.FolderOf(this.root, oid));
            File.WriteAllBytes(Path.Combine(PresentationRecord.FolderOf(this.root, oid), PresentationRecord.PreviewFileName), previewContent);
            return Task.FromResult(true);
        }
    }
}
