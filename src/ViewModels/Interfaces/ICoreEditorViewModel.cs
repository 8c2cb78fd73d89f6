/*
 * Extends the CEF editor view model with a reload flag, a save when needed, remote presentation,
 * notifying other editors, showing and hiding the co-edit offline and conflict sidebars, and
 * discarding local co-edit changes asynchronously.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels.Interfaces
{
    public interface ICoreEditorViewModel : ICefEditorViewModel
    {
        bool IsReloadNeeded { get; set; }

        void SaveLorvinoIfNeeded();

        void StartRemotePresentation();

        void NotifyOtherEditorsAboutChanges();

        void ShowCoeditOfflineSidebar();

        void ShowCoeditConflictSidebar();

        void HideCoeditNotificationSidebar();

        Task DiscardLocalChangesOfCoeditLorvinoAsync();
    }
}
