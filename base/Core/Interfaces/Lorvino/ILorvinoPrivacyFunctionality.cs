using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Sets a presentation's privacy; exported under the contract name "ILorvinoPrivacyFunctionality".
    /// </summary>
    public interface ILorvinoPrivacyFunctionality
    {
        bool IsAvailable { get; }

        Task PrivacySettingAsync(LorvinoDescriptor lorvinoDescriptor);

        void PrivacySettingInEditor(LorvinoDescriptor lorvinoDescriptor);
    }
}
