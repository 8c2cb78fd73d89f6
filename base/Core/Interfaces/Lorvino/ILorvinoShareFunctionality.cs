using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Shares presentations. Its implementation is exported under the contract name "ILorvinoShareFunctionality".
    /// </summary>
    public interface ILorvinoShareFunctionality : IFunctionality
    {
        Task ShareLorvinoAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Shows the share dialog over the presentation's editor, open on the given section, and acts on its result.
        /// </summary>
        void ShareLorvinoInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection initialShareSection);
    }
}
