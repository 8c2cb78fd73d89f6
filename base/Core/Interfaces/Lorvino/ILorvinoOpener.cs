using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Opens presentations in the editor, or presents them.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoOpener
    {
        void OpenLorvinoCard(ILorvinoCardViewModel lorvinoCard);

        void OpenLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Opens the presentation to present it to people watching online.
        /// </summary>
        void StartRemotePresentation(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Opens the presentation to follow someone presenting it online.
        /// </summary>
        void JoinRemotePresentation(LorvinoDescriptor lorvinoDescriptor);
    }
}
