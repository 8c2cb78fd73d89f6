using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The people a presentation is shared with: invite, change role, remove, with the messages each outcome shows.
    /// </summary>
    public abstract class CollaboratorListViewModel<TSharingInformation> : PropertyChangedBase, ICollaboratorListViewModel<TSharingInformation>, ICollaboratorListViewModel
    {
        protected readonly Subject<Unit> addContributorStream = new Subject<Unit>();

        private readonly IChildWindowStatusMonitor childWindowStatusMonitor;
        private readonly ILorvinoContactListStore lorvinoContactListStore;
        private readonly Subject<Unit> currentUserRemovedFromLorvino = new Subject<Unit>();
        private readonly List<IDisposable> messageSubscriptions = new List<IDisposable>();
        /// <summary>
        /// Backing store for the Flag properties, keyed by property name through CallerMemberName.
        /// A name that was never set reads as false.
        /// </summary>
        private readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();
        private LorvinoUserContactList contactList;
        private string userToAdd = string.Empty;
        private ContributionType selectedContributorType;
        private int numberOfCollaborators;
        private I18nString invitationFailedErrorMessage;

        protected CollaboratorListViewModel(IConnectionHealthChecker connectionHealthChecker, IChildWindowStatusMonitor childWindowStatusMonitor,
            ILorvinoContactListStore lorvinoContactListStore, IDialogDisplayer dialogDisplayer, I18n i18n)
        {
            this.childWindowStatusMonitor = childWindowStatusMonitor;
            this.lorvinoContactListStore = lorvinoContactListStore;
            CollaboratorItems = new BindableCollection<LorvinoCollaboratorItem>();
        }

        public abstract ContributionType[] AllowedContributorTypes { get; }

        public abstract ContributionType DefaultContributorType { get; }

        public abstract bool CanRemoveOwnUser { get; }

        public abstract bool CanModifyOwnUser { get; }

        public abstract bool CanRemoveOwnUserWhileEditorIsOpen { get; }

        public abstract I18nString CollaboratorHasNoPermissionMessage { get; }

        public BindableCollection<LorvinoCollaboratorItem> CollaboratorItems { get; }

        public LorvinoDescriptor LorvinoDescriptor { get; private set; }

        public IObservable<Unit> CurrentUserRemovedFromLorvino => this.currentUserRemovedFromLorvino;

        public string UserToAdd
        {
            get { return this.userToAdd; }
            set { Set(ref this.userToAdd, value); }
        }

        public ContributionType SelectedContributorType
        {
            get { return this.selectedContributorType; }
            set { Set(ref this.selectedContributorType, value); }
        }

        public int NumberOfCollaborators
        {
            get { return this.numberOfCollaborators; }
            set { Set(ref this.numberOfCollaborators, value); }
        }

        public I18nString InvitationFailedErrorMessage
        {
            get { return this.invitationFailedErrorMessage; }
            set { Set(ref this.invitationFailedErrorMessage, value); }
        }

        public bool CanInviteForEdit { get => Flag(); set => Flag(value); }

        public bool CanInviteForView { get => Flag(); set => Flag(value); }

        public bool CanInviteForComment { get => Flag(); set => Flag(value); }

        public bool CanRemoveCollaborators { get => Flag(); set => Flag(value); }

        public bool IsOwner { get => Flag(); set => Flag(value); }

        public bool IsCollaboratorListDownloaded { get => Flag(); set => Flag(value); }

        public bool EmailIsNotValidErrorMessageVisible { get => Flag(); set => Flag(value); }

        public bool CollaboratorAlreadyAddedErrorMessageVisible { get => Flag(); set => Flag(value); }

        public bool EmailSentToLorvinoUserMessageVisible { get => Flag(); set => Flag(value); }

        public bool InviteSentToNotLorvinoUserMessageVisible { get => Flag(); set => Flag(value); }

        public bool CurrentUserHasBeenRemovedFromTheLorvinoErrorMessageVisible { get => Flag(); set => Flag(value); }

        /// <summary>
        /// These four setters also notify IsNetworkErrorVisible, because it is computed from them.
        /// </summary>
        public bool InviteCollaboratorFailedMessageVisible { get => Flag(); set => Flag(value, true); }

        public bool ChangeCollaboratorPermissionsFailedErrorMessageVisible { get => Flag(); set => Flag(value, true); }

        public bool InitializingShareDialogFailedErrorMessageVisible { get => Flag(); set => Flag(value, true); }

        public bool RemoveCollaboratorFailedErrorMessageVisible { get => Flag(); set => Flag(value, true); }

        public bool IsNetworkErrorVisible => InviteCollaboratorFailedMessageVisible || ChangeCollaboratorPermissionsFailedErrorMessageVisible
            || InitializingShareDialogFailedErrorMessageVisible || RemoveCollaboratorFailedErrorMessageVisible;

        public abstract Task InviteCollaborator();

        public abstract Task ChangeCollaboratorPermissions(LorvinoCollaboratorItem collaborator, ContributionType contributionType);

        public abstract bool InitializeCollaboratorListFromServer(TSharingInformation sharingInfo);

        public abstract Task<bool> RemoveCollaboratorServiceCallAsync(LorvinoCollaboratorItem collaborator);

        public async Task<bool> InitializeCollaboratorList(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow, TSharingInformation sharingInformation)
        {
            LorvinoDescriptor = lorvinoDescriptor;
            CollaboratorItems.Clear();
            // Until this completes, GetLorvinoContact returns null, and the list stays empty after
            // the Clear above.
            this.contactList = await this.lorvinoContactListStore.GetContactListAsync();
            return InitializeCollaboratorListFromServer(sharingInformation);
        }

        /// <summary>
        /// The current user may leave only when allowed, and not while the presentation's editor is open unless allowed.
        /// </summary>
        public async Task RemoveCollaborator(LorvinoCollaboratorItem collaborator)
        {
            // The current user needs CanRemoveOwnUser. While this presentation's editor is open,
            // they also need CanRemoveOwnUserWhileEditorIsOpen. Anyone else needs
            // CanRemoveCollaborators and must not be the owner. A refused removal returns with no
            // message.
            if (collaborator.IsCurrentUser
                ? !CanRemoveOwnUser || !CanRemoveOwnUserWhileEditorIsOpen && this.childWindowStatusMonitor.IsEditorOpened(LorvinoDescriptor.Lid)
                : !CanRemoveCollaborators || collaborator.IsOwner)
            {
                return;
            }

            collaborator.IsInProgress = true;
            if (await RemoveCollaboratorServiceCallAsync(collaborator))
            {
                CollaboratorItems.Remove(collaborator);
                // The count is taken from the list rather than decremented, so it always matches
                // the items shown.
                NumberOfCollaborators = CollaboratorItems.Count;
                if (collaborator.IsCurrentUser)
                {
                    // Raised only after a successful removal of the current user.
                    this.currentUserRemovedFromLorvino.OnNext(Unit.Default);
                }
            }
            else
            {
                // A new Subject never emits, so this message hides only when the timeout ends.
                ShowMessageUntilUserInputOrTimeSpan(new Subject<Unit>(), () => RemoveCollaboratorFailedErrorMessageVisible);
            }

            collaborator.IsInProgress = false;
        }

        /// <summary>
        /// The expression must read an instance property, as in () =&gt; SomeFlag; anything else
        /// fails the casts. The property is set to true, then back to false after the given seconds
        /// or the first userInput, whichever comes first.
        /// </summary>
        public void ShowMessageUntilUserInputOrTimeSpan(IObservable<Unit> userInput, Expression<Func<bool>> message, int seconds = 5)
        {
            var member = (MemberExpression)message.Body;
            object target = Expression.Lambda(member.Expression).Compile().DynamicInvoke();
            var property = (PropertyInfo)member.Member;
            property.SetValue(target, true);
            // Subscriptions are held until Dispose. Disposing cancels pending hides, so a message
            // still showing at that point stays set.
            this.messageSubscriptions.Add(Observable.Timer(TimeSpan.FromSeconds(seconds)).Select(_ => Unit.Default).Merge(userInput).Take(1)
                .Subscribe(_ => property.SetValue(target, false)));
        }

        public virtual void Dispose()
        {
            this.messageSubscriptions.ForEach(subscription => subscription.Dispose());
            this.messageSubscriptions.Clear();
        }

        protected static bool IsValidEmail(string email)
        {
            MailAddress address;
            return !string.IsNullOrWhiteSpace(email) && MailAddress.TryCreate(email, out address) && address.Address == email.Trim();
        }

        protected LorvinoContact GetLorvinoContact(string email)
        {
            // Emails match ignoring case; with no contact list loaded, the result is null.
            return this.contactList?.Contacts.FirstOrDefault(contact => string.Equals(contact.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        protected LorvinoSharePermissions GetLorvinoSharePermissions(bool canEdit)
        {
            // View is always granted; only edit varies.
            return new LorvinoSharePermissions { CanEdit = canEdit, CanView = true };
        }

        private bool Flag([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            bool value;
            return this.flags.TryGetValue(name, out value) && value;
        }

        private void Flag(bool value, bool isNetworkError = false, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            // Setting the value a flag already has raises no notification.
            if (Flag(name) == value)
            {
                return;
            }

            this.flags[name] = value;
            NotifyOfPropertyChange(name);
            if (isNetworkError)
            {
                NotifyOfPropertyChange(nameof(IsNetworkErrorVisible));
            }
        }
    }
}
