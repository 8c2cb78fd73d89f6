using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Makes the descriptors of presentations that are new to this machine.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoDescriptorFactory
    {
        /// <summary>
        /// The descriptor of a presentation just made here: the signed-in user owns and can edit
        /// it, it has the default title, and it is not online.
        /// </summary>
        LorvinoDescriptor CreateLocal(Lid lid);

        /// <summary>
        /// A descriptor that holds the Lid and the signed-in user as owner and nothing else known.
        /// </summary>
        LorvinoDescriptor CreateEmpty(Lid lid);
    }
}
