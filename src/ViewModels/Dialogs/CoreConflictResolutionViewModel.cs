/*
 * Backs a dialog that asks the user to choose between the local and the online copy of a document
 * described by a LorvinoDescriptor. The constructor builds every display text once from the
 * descriptor's title and timestamps, and compares the timestamps to flag which copy is newer. The
 * user's choice comes back as a CoreConflictResolutionResult wrapping the strategy passed to
 * CreateNewResult, and ParentWindowId decides which window owns the dialog.
 */
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Models.Dialog;

namespace Lorvino.Desktop.ViewModels.Dialogs
{
    public class CoreConflictResolutionViewModel : DialogViewModelBase<CoreConflictResolutionResult, 
                                                                        CoreConflictResolutionStrategy>
    {
        private readonly ICustomIntervalFormatter customIntervalFormatter;
        private readonly bool showInLorvinoDialog;
        
        private bool isLocalSelected;
        private bool isOnlineSelected;
        /// <summary>
        /// Nullable so that a missing online timestamp leaves the comparison undecided instead of
        /// reporting either copy as newer.
        /// </summary>
        private bool? isLocalNewer;

        public CoreConflictResolutionViewModel(ILocalizableViewModelHelper localizableViewModelHelper, 
                                                I18n i18n,
                                                ICustomIntervalFormatter customIntervalFormatter,
                                                LorvinoDescriptor lorvinoDescriptor,
                                                bool showInLorvinoDialog) : base(localizableViewModelHelper)
        {
            this.customIntervalFormatter = customIntervalFormatter;
            this.showInLorvinoDialog = showInLorvinoDialog;
            LorvinoDescriptor = lorvinoDescriptor;

            Title = i18n.ConflictResolutionDialogTitle;
            Question = i18n.ConflictResolutionDialogQuestion(LorvinoDescriptor.Title);
            LocalModifiedAt = i18n.ConflictModifiedLabel(
                customIntervalFormatter.GetCustomTranslatedIntervalText(LorvinoDescriptor.LastModifiedAtUtc));
            // Without an online timestamp, OnlineModifiedAt stays null and IsLocalNewer stays
            // null.
            if (LorvinoDescriptor.LastModifiedAtOnlineUtc != null)
            {
                OnlineModifiedAt = i18n.ConflictModifiedLabel(
                    customIntervalFormatter.GetCustomTranslatedIntervalText(LorvinoDescriptor.LastModifiedAtOnlineUtc.Value));

                // This is a strict comparison, so equal timestamps yield false, the same as an
                // older local copy. For example, local 10:05 against online 10:00 gives true.
                IsLocalNewer = LorvinoDescriptor.LastModifiedAtUtc > LorvinoDescriptor.LastModifiedAtOnlineUtc.Value;
            }
        }

        public LorvinoDescriptor LorvinoDescriptor { get; }

        /// <summary>
        /// The dialog is parented to the document's own window, keyed by its Lid, when
        /// showInLorvinoDialog was true. Otherwise it is parented to the main window.
        /// </summary>
        public override WindowId ParentWindowId =>
            this.showInLorvinoDialog ? WindowId.CreateLorvinoWindowId(LorvinoDescriptor.Lid) : WindowId.MainWindow;

        public I18nString Title { get; }

        public bool IsLocalSelected
        {
            get => this.isLocalSelected;
            set
            {
                if (value == this.isLocalSelected) return;
                this.isLocalSelected = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsOnlineSelected
        {
            get { return this.isOnlineSelected; }
            set
            {
                if (value == this.isOnlineSelected) return;
                this.isOnlineSelected = value;
                NotifyOfPropertyChange();
            }
        }

        public I18nString Question { get; }

        public I18nString LocalModifiedAt { get; }

        public I18nString OnlineModifiedAt { get; }

        public bool? IsLocalNewer
        {
            get => this.isLocalNewer;
            set
            {
                if (value == this.isLocalNewer) return;
                this.isLocalNewer = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Called with the strategy the user picked, and the result carries just that strategy.
        /// </summary>
        public override CoreConflictResolutionResult CreateNewResult(CoreConflictResolutionStrategy userAction) =>
            new CoreConflictResolutionResult {SelectedStrategy = userAction};
    }
}
