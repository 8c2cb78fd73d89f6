using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Lorvino.Desktop.ViewModels.Interfaces
{
    [InheritedExport]
    public interface ICoreShareDialogViewModel : IDialogViewModelBaseWithResult<ShareDialogResult>
    {
        bool SelectedCopyright { get; set; }

        OnlinePrivacyLevels SelectedOnlinePrivacy { get; set; }

        OnlinePrivacyLevels AppliedOnlinePrivacyLevel { get; set; }

        bool AppliedCopyright { get; set; }

        bool InitializingSharingDialog { get; }

        Uri CopyLink { get; set; }

        LorvinoDescriptor LorvinoDescriptor { get; set; }

        /// <summary>
        /// Defaults to the get-link section; the result reports whether setup succeeded.
        /// </summary>
        Task<bool> InitializeShareDialogAsync(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow, ShareSection section = ShareSection.GetLink);

        /// <summary>
        /// The flag records whether the copy came from clicking the button.
        /// </summary>
        void CopyLorvinoLink(bool isTriggeredByClickingButton);

        Task ApplyNewPrivacyAndCopyright(OnlinePrivacyLevels newPrivacy, bool newCopyright);

        Task ToggleCopyright();

        int CurrentUserId { get; }

        bool IsPrivacyDownloaded { get; }
    }
}
