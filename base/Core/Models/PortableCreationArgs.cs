/*
 * Bundles the descriptor of the presentation to pack, the player type the package targets, the
 * archive path and a cancellation token, all fixed at construction; PortableCreationState keeps it
 * as the arguments its steps share.
 */
using System.Threading;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// What to pack, for which player, into which archive file.
    /// </summary>
    public class PortableCreationArgs
    {
        public PortableCreationArgs(LorvinoDescriptor lorvinoDescriptor, PortableTargetType currentPortableTargetType, string archiveFilePath, CancellationToken cancellationToken)
        {
            LorvinoDescriptor = lorvinoDescriptor;
            CurrentPortableTargetType = currentPortableTargetType;
            ArchiveFilePath = archiveFilePath;
            // The token is a struct copy, but cancelling its source still reaches it here.
            CancellationToken = cancellationToken;
        }

        public LorvinoDescriptor LorvinoDescriptor { get; }

        public PortableTargetType CurrentPortableTargetType { get; }

        public string ArchiveFilePath { get; }

        public CancellationToken CancellationToken { get; }
    }
}
