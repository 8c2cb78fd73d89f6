using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Shares a presentation through a link; exported under the contract name "ILorvinoShareViaLinkFunctionality".
    /// </summary>
    public interface ILorvinoShareViaLinkFunctionality
    {
        bool IsAvailable { get; }

        Task ShareViaLinkAsync(LorvinoDescriptor lorvinoDescriptor);

        void ShareViaLinkInEditor(LorvinoDescriptor lorvinoDescriptor);

        void ShowDetails(LorvinoDescriptor descriptor);
    }
}
