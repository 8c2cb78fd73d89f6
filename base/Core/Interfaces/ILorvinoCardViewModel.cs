using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// The card of one presentation in the home screen's list.
    /// </summary>
    public interface ILorvinoCardViewModel
    {
        LorvinoDescriptor LorvinoDescriptor { get; }

        bool IsSelected { get; set; }

        /// <summary>
        /// Tells the card that its context menu opened (true) or closed (false).
        /// </summary>
        void SetContextMenuVisible(bool isVisible);

        bool IsMoveToSyncedEnabled { get; set; }

        Task StartFadeTransitionAsync();

        Task FinishFadeTransitionAsync();

        void ResetFadeTransition();
    }
}
