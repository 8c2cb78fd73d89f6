/*
 * Drives the share dialog's collaborator list. InitializeCollaboratorListFromServer runs first: it
 * sets the invite and remove flags from server sharing information, and LoadCollaborators fills
 * the list and sets the reloadEditorWithCoeditIfFirstCollaboratorAdded flag that
 * InviteCollaborator reads. Invites are shown at once: the item is inserted before the share
 * service call and removed again if the call fails. Every invite attempt, including rejected
 * input, and every permission change that reaches the service is written to structured logging.
 * Two subjects publish outward: the sharing information once it arrives, and a signal when an
 * editor invite first turns a single-editor item into a co-edited one.
 */
namespace Lorvino.Desktop.ViewModels.Dialogs
{
    using System;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Subjects;
    using System.Threading.Tasks;
    using Models;
    using Lorvino.Desktop.ViewModels.Interfaces;
    using JalleRio.Windows.Common;
    using JalleRio.Windows.Common.Extensions;
    using JalleRio.Windows.Common.Interfaces;
    using JalleRio.Windows.Common.Interfaces.Platform;
    using JalleRio.Windows.Common.Logging.Interfaces;
    using JalleRio.Windows.Common.Logging.Models.LogFields;
    using JalleRio.Windows.Common.Models;
    using JalleRio.Windows.Common.Services.Interfaces;
    using JalleRio.Windows.Common.Services.Models.Share;
    using JalleRio.Windows.Common.Services.Utils;
    using JalleRio.Windows.Common.Utils;
    using JalleRio.Windows.Core.Interfaces;
    using JalleRio.Windows.Core.Interfaces.Localization;
    using JalleRio.Windows.Core.Interfaces.Platform;
    using JalleRio.Windows.Core.Models;
    using JalleRio.Windows.Core.Models.Logging;
    using JalleRio.Windows.Core.Models.Lorvino;
    using JalleRio.Windows.Core.ViewModels.Interfaces;
    using JalleRio.Windows.Desktop.ViewModels;

    public class CoreCollaboratorListViewModel : CollaboratorListViewModel<SharingInformation>, ICoreCollaboratorListViewModel
    {
        private readonly I18n i18n;
        private readonly IShareService shareService;
        private readonly IStructuredLogging structuredLogging;
        /// <summary>
        /// Read once in the constructor, so LoadCollaborators and ChangeCollaboratorPermissions
        /// compare against the account that was signed in when this view model was built.
        /// </summary>
        private readonly UserId currentUserId;
        /// <summary>
        /// Starts true and is recomputed by LoadCollaborators as "exactly one editor-or-owner
        /// item". For example, an owner alone gives a count of 1 and true; an owner plus one editor
        /// gives 2 and false. It is cleared after the co-edit signal fires.
        /// </summary>
        private bool reloadEditorWithCoeditIfFirstCollaboratorAdded = true;

        /// <summary>
        /// Fires only for a successful editor invite of an existing Lorvino user while the lorvino has
        /// exactly one editor-or-owner.
        /// </summary>
        private readonly Subject<Unit> firstCoeditCollaboratorInvited = new Subject<Unit>();
        /// <summary>
        /// Emits each time InitializeCollaboratorListFromServer gets non-null Editors and Viewers,
        /// before the list is loaded, so listeners see it even when loading then fails because the
        /// current user is missing.
        /// </summary>
        private readonly Subject<SharingInformation> sharingInformationAcquired = new Subject<SharingInformation>();

        public CoreCollaboratorListViewModel(
            IConnectionHealthChecker connectionHealthChecker,
            IChildWindowStatusMonitor childWindowStatusMonitor,
            ILorvinoContactListStore lorvinoContactListStore,
            I18n i18n,
            IShareService shareService,
            IStructuredLogging structuredLogging,
            IPreferencesDataStorage preferencesDataStorage,
            IDialogDisplayer dialogDisplayer)
            : base(connectionHealthChecker, childWindowStatusMonitor, lorvinoContactListStore, dialogDisplayer, i18n)
        {
            this.i18n = i18n;
            this.shareService = shareService;
            this.structuredLogging = structuredLogging;
            this.currentUserId = preferencesDataStorage.UserAccount.UserId;
        }

        /// <summary>
        /// Comment access is not offered; InitializeCollaboratorListFromServer also forces
        /// CanInviteForComment to false.
        /// </summary>
        public override ContributionType[] AllowedContributorTypes => new[] { ContributionType.editor, ContributionType.viewer };

        public override ContributionType DefaultContributorType => ContributionType.editor;

        public UserId CurrentUserId => this.currentUserId;

        /// <summary>
        /// The user may remove or change their own entry, but removal is refused while the editor
        /// is open.
        /// </summary>
        public override bool CanRemoveOwnUser => true;

        public override bool CanModifyOwnUser => true;

        public override bool CanRemoveOwnUserWhileEditorIsOpen => false;

        public override I18nString CollaboratorHasNoPermissionMessage => this.i18n.CoreLicenseRequired;

        public IObservable<Unit> FirstCoeditCollaboratorInvited => this.firstCoeditCollaboratorInvited;

        public IObservable<SharingInformation> SharingInformationAcquired => this.sharingInformationAcquired;

        public override async System.Threading.Tasks.Task InviteCollaborator()
        {
            // Pushing into addContributorStream acts as new input for any message already shown
            // against that stream. The same Unit value later becomes the payload of the co-edit
            // signal.
            Unit addContributorEvent = Unit.Default;
            this.addContributorStream.OnNext(addContributorEvent);

            // Only the editor type grants edit rights; viewer maps to false for both the
            // permissions and the log.
            var canEdit = this.SelectedContributorType == ContributionType.editor;
            var email = this.UserToAdd;

            if (!IsValidEmail(email))
            {
                // Hide error message after 5 seconds or after new input triggers
                this.ShowMessageUntilUserInputOrTimeSpan(this.addContributorStream, () => this.EmailIsNotValidErrorMessageVisible);
                // Nothing was sent to the server, so both the contact flag and the user flag are
                // logged as false.
                LogInviteCollaborator(email, canEdit, false, isLorvinoUser: false, contactId: null, isSucceeded: false);
                return;
            }

            // The string == operator is an ordinal, case-sensitive comparison, so addresses that
            // differ only in letter case do not count as duplicates here.
            var existingCollaborator = this.CollaboratorItems.FirstOrDefault(p => p.Email == email);
            if (existingCollaborator != null)
            {
                // Hide error message after 5 seconds or after new input triggers
                this.ShowMessageUntilUserInputOrTimeSpan(this.addContributorStream, () => this.CollaboratorAlreadyAddedErrorMessageVisible);
                // Duplicate rejection logs IsLorvinoUser as both the contact flag and the user flag,
                // and the existing item's Id as the user id.
                LogInviteCollaborator(email, canEdit, existingCollaborator.IsLorvinoUser, existingCollaborator.IsLorvinoUser, existingCollaborator.Id, isSucceeded: false);
                return;
            }

            // Taken from the local contact store before the server call and used only for logging.
            var isContact = this.GetLorvinoContact(email) != null;
            var collaboratorItem = new LorvinoCollaboratorItem(this, email, this.SelectedContributorType);

            // Captured before the await, so it reflects the flag as it stood when this invite
            // began. A viewer invite never qualifies.
            var firstCoeditCollaborator = this.reloadEditorWithCoeditIfFirstCollaboratorAdded && canEdit;

            // Inserting at index 0 puts the newest invite above the current user and owner placed
            // by LoadCollaborators. Clearing UserToAdd frees the input box before the server
            // answers.
            this.CollaboratorItems.Insert(0, collaboratorItem);
            this.UserToAdd = string.Empty;

            var lorvinoSharePermissions = this.GetLorvinoSharePermissions(canEdit);

            var result = await this.shareService.SetCollaboratorPermissionsAsync(this.LorvinoDescriptor.Oid, email, lorvinoSharePermissions, true);

            if (result.IsSucceeded())
            {
                // Only the server's result can tell whether the address belongs to a Lorvino user
                // and supply its Id.
                collaboratorItem.UpdateBy(result.Collaborator);

                // Non-Lorvino invitees have no account id, so UserId.Invalid is passed and logged as
                // "none".
                var contactId = collaboratorItem.IsLorvinoUser ? collaboratorItem.Id : UserId.Invalid;
                // Counted only on success; a failed invite removes its item, so the count is left
                // unchanged.
                ++this.NumberOfCollaborators;
                LogInviteCollaborator(email, canEdit, isContact, collaboratorItem.IsLorvinoUser, contactId, isSucceeded: true);

                if (collaboratorItem.IsLorvinoUser)
                {
                    this.ShowMessageUntilUserInputOrTimeSpan(this.addContributorStream, () => this.EmailSentToLorvinoUserMessageVisible);
                    // A non-Lorvino invitee cannot co-edit yet, so the flag stays set and a later
                    // editor invite can still raise the signal.
                    if (firstCoeditCollaborator)
                    {
                        this.reloadEditorWithCoeditIfFirstCollaboratorAdded = false;
                        this.firstCoeditCollaboratorInvited.OnNext(addContributorEvent);
                    }
                }
                else
                {
                    this.ShowMessageUntilUserInputOrTimeSpan(this.addContributorStream, () => this.InviteSentToNotLorvinoUserMessageVisible);
                }
            }
            else
            {
                // The item was never updated from the server, so IsLorvinoUser and Id still hold
                // the values from the item's constructor.
                var contactId = collaboratorItem.IsLorvinoUser ? collaboratorItem.Id : UserId.Invalid;
                LogInviteCollaborator(email, canEdit, isContact, collaboratorItem.IsLorvinoUser, contactId, isSucceeded: false);

                this.CollaboratorItems.Remove(collaboratorItem);
                // The message text is set before the visibility flag is raised, so the shown
                // message names this address.
                this.InvitationFailedErrorMessage = this.i18n.FailedToAddCollaborator(email.Truncate(35));
                this.ShowMessageUntilUserInputOrTimeSpan(this.addContributorStream, () => this.InviteCollaboratorFailedMessageVisible, 20);
            }
        }

        /// <summary>
        /// Does nothing when the type is unchanged. Otherwise IsInProgress is held true around the
        /// server call, and every attempt is logged before the result is applied.
        /// </summary>
        public async override System.Threading.Tasks.Task ChangeCollaboratorPermissions(LorvinoCollaboratorItem collaborator, ContributionType contributionType)
        {
            var canEdit = contributionType == ContributionType.editor;

            if (collaborator.ContributionType == contributionType)
            {
                return;
            }

            collaborator.IsInProgress = true;

            var lorvinoSharePermissions = this.GetLorvinoSharePermissions(canEdit);

            var result = await this.shareService.SetCollaboratorPermissionsAsync(this.LorvinoDescriptor.Oid, collaborator.Email, lorvinoSharePermissions, false);

            LogChangeCollaboratorPermissions(collaborator, canEdit, result);

            if (result.IsSucceeded())
            {
                collaborator.ContributionType = contributionType;

                // Demoting oneself to viewer removes the local rights to remove, invite and edit
                // without reloading from the server.
                if (!canEdit && collaborator.Id == this.CurrentUserId)
                {
                    this.CanRemoveCollaborators = false;
                    this.CanInviteForEdit = false;
                    this.CanInviteForView = false;
                    this.LorvinoDescriptor.CanEdit = false;
                }
            }
            else
            {
                // This fresh subject is never fed, so no user input dismisses this message; only
                // the timeout hides it.
                this.ShowMessageUntilUserInputOrTimeSpan(new Subject<Unit>(), () => this.ChangeCollaboratorPermissionsFailedErrorMessageVisible);
            }

            collaborator.IsInProgress = false;
        }

        public override bool InitializeCollaboratorListFromServer(SharingInformation sharingInfo)
        {
            // The null-conditional also covers a null sharingInfo, so a missing object or either
            // missing list ends here with the error flag set.
            if (sharingInfo?.Editors == null || sharingInfo.Viewers == null)
            {
                this.InitializingShareDialogFailedErrorMessageVisible = true;
                return false;
            }

            this.CanInviteForEdit = sharingInfo.CanInviteForEdit;
            // View invites follow edit invites, and owners may always remove collaborators even
            // without CanRemoveCollaborator.
            this.CanInviteForView = this.CanInviteForEdit;
            this.CanInviteForComment = false;
            this.CanRemoveCollaborators = sharingInfo.CanRemoveCollaborator || sharingInfo.IsOwner;
            // Preselects editor when edit invites are allowed, otherwise viewer, so the default
            // never offers a type the user cannot grant.
            this.SelectedContributorType = this.CanInviteForEdit ? ContributionType.editor : ContributionType.viewer;
            this.sharingInformationAcquired.OnNext(sharingInfo);
            this.IsOwner = sharingInfo.IsOwner;

            return this.LoadCollaborators(sharingInfo);
        }

        public override async System.Threading.Tasks.Task<bool> RemoveCollaboratorServiceCallAsync(LorvinoCollaboratorItem collaborator)
        {
            // Returns the service's success flag unchanged; removal is by account Id, not by
            // email.
            return await this.shareService.RemoveCollaboratorAsync(this.LorvinoDescriptor.Oid, collaborator.Id);
        }

        /// <summary>
        /// Used for invites of either type. An editor invite logs status Create and a viewer invite
        /// logs Delete; an empty email, a null user flag or an invalid id are each logged as
        /// "none".
        /// </summary>
        private void LogInviteCollaborator(string email, bool canEdit, bool isContact, bool? isLorvinoUser, UserId contactId, bool isSucceeded)
        {
            this.structuredLogging
                .Create(ActionLogFieldValues.Update, ObjectLogFieldValues.Collaborator, TriggerLogFieldValues.User)
                .WithLorvinoIds(this.LorvinoDescriptor)
                .WithDetailedLorvinoInfo(this.LorvinoDescriptor)
                .WithFeature(FeatureLogFieldValues.Share)
                .WithField("lorvino_permission_change_status", canEdit ? LorvinoPermissionChangeStatusValue.Create : LorvinoPermissionChangeStatusValue.Delete)
                .WithField("email", string.IsNullOrEmpty(email) ? "none" : email)
                .WithField("is_contact", isContact.ToString())
                .WithField("is_lorvino_user", isLorvinoUser.HasValue ? isLorvinoUser.ToString() : "none")
                .WithField("collaborator_user_id", contactId.IsValid() ? contactId.Value.ToString() : "none")
                .LogWithStatus(isSucceeded);
        }

        private void LogChangeCollaboratorPermissions(LorvinoCollaboratorItem collaborator, bool canEdit, SetSharePermissionResult result)
        {
            // The role comes from the requested type, not the collaborator's current one; the
            // contact flag is looked up at logging time.
            var contributorRole = canEdit ? LorvinoCollaboratorRole.editor : LorvinoCollaboratorRole.viewer;
            bool isContact = this.IsContact(collaborator.Email);
            this.structuredLogging
                .Create(ActionLogFieldValues.Update, ObjectLogFieldValues.Collaborator, TriggerLogFieldValues.User)
                .WithLorvinoIds(this.LorvinoDescriptor)
                .WithDetailedLorvinoInfo(this.LorvinoDescriptor)
                .WithFeature(FeatureLogFieldValues.Share)
                .WithField("collaborator_role", contributorRole)
                .WithField("email", string.IsNullOrEmpty(collaborator.Email) ? "none" : collaborator.Email)
                .WithField("is_contact", isContact.ToString())
                .WithField("is_lorvino_user", collaborator.IsLorvinoUser.ToString())
                .WithField("collaborator_user_id", collaborator.Id.IsValid() ? collaborator.Id.Value.ToString() : "none")
                .LogWithStatus(result.IsSucceeded());
        }

        private bool IsContact(string email)
        {
            return this.GetLorvinoContact(email) != null;
        }

        /// <summary>
        /// Appends to CollaboratorItems without clearing it. The order is the current user first,
        /// then the owner when the current user is not the owner, then everyone else in
        /// editor-then-viewer order. It returns false, leaving the list unchanged, when the current
        /// user is not a collaborator.
        /// </summary>
        private bool LoadCollaborators(SharingInformation sharingInfo)
        {
            var editors = sharingInfo.Editors.Select(p => p.ToLorvinoCollaboratorItem(this));
            var viewers = sharingInfo.Viewers.Select(p => p.ToLorvinoCollaboratorItem(this));
            // Editors come first, and LINQ GroupBy keeps first-occurrence order, so a person
            // listed in both lists stays an editor. For example, Editors [A, B] and Viewers [B, C]
            // give A, B (editor), C.
            var collaborators = editors.Concat(viewers).GroupBy(p => p.Id).Select(p => p.First()).ToList();

            var currentUserCollaborator = collaborators.FirstOrDefault(p => p.Id == this.currentUserId);

            // Without the current user in the list, the user can no longer reach this lorvino, so
            // loading stops with an error.
            if (currentUserCollaborator == null)
            {
                this.CurrentUserHasBeenRemovedFromTheLorvinoErrorMessageVisible = true;
                return false;
            }

            this.AddCurrentUserToCollaborators(currentUserCollaborator, collaborators);

            if (!sharingInfo.IsOwner)
            {
                this.AddOwnerToCollaborators(collaborators);
            }

            this.AddOthersToCollaborators(collaborators);

            this.NumberOfCollaborators = this.CollaboratorItems.Count;
            // Counts items that are editors or owners; with one, the next successful editor invite
            // of an existing account raises the co-edit signal.
            this.reloadEditorWithCoeditIfFirstCollaboratorAdded = this.CollaboratorItems.Where(t => t.ContributionType == ContributionType.editor || t.IsOwner).Select(t => t.Id).Count() == 1;

            this.IsCollaboratorListDownloaded = true;

            return true;
        }

        private void AddCurrentUserToCollaborators(LorvinoCollaboratorItem currentUserCollaborator, System.Collections.Generic.ICollection<LorvinoCollaboratorItem> collaborators)
        {
            this.CollaboratorItems.Add(currentUserCollaborator);
            // Removing the item from the working list keeps AddOthersToCollaborators from adding
            // it a second time.
            collaborators.Remove(currentUserCollaborator);
        }

        private void AddOthersToCollaborators(System.Collections.Generic.IEnumerable<LorvinoCollaboratorItem> collaborators)
        {
            foreach (var collaborator in collaborators)
            {
                this.CollaboratorItems.Add(collaborator);
            }
        }

        private void AddOwnerToCollaborators(System.Collections.Generic.IList<LorvinoCollaboratorItem> collaborators)
        {
            // Only the first item marked IsOwner is moved; if none remains, nothing is added.
            var ownerCollaborator = collaborators.FirstOrDefault(p => p.IsOwner);
            if (ownerCollaborator != null)
            {
                this.CollaboratorItems.Add(ownerCollaborator);
                collaborators.Remove(ownerCollaborator);
            }
        }
    }
}
