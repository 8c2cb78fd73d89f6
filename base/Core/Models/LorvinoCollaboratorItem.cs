using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// One row of the collaborator list.
    /// </summary>
    public class LorvinoCollaboratorItem : PropertyChangedBase
    {
        private UserId id;
        private string name;
        private string avatar;
        private bool isOwner;
        private bool isLorvinoUser;
        private bool isInProgress;
        private ContributionType contributionType;

        /// <summary>
        /// A pending invite: the server has not answered yet, so the person has no id and the row
        /// is busy.
        /// </summary>
        public LorvinoCollaboratorItem(ICollaboratorListViewModel collaboratorListViewModel, string email, ContributionType contributionType)
            : this(collaboratorListViewModel, email, contributionType, UserId.Invalid, false, null, null, false)
        {
            this.isInProgress = true;
        }

        public LorvinoCollaboratorItem(
            ICollaboratorListViewModel collaboratorListViewModel,
            string email,
            ContributionType contributionType,
            UserId id,
            bool isOwner,
            string avatar,
            string name,
            bool isCurrentUser)
        {
            this.CollaboratorListViewModel = collaboratorListViewModel;
            this.Email = email;
            this.contributionType = contributionType;
            this.id = id ?? UserId.Invalid;
            this.isOwner = isOwner;
            this.avatar = avatar.GetNotBlankAvatar();
            this.name = name;
            this.IsCurrentUser = isCurrentUser;
            this.isLorvinoUser = this.id.IsValid();
        }

        /// <summary>
        /// The list the row belongs to, which carries out the row's actions.
        /// </summary>
        public ICollaboratorListViewModel CollaboratorListViewModel { get; }

        public string Email { get; }

        public bool IsCurrentUser { get; }

        public UserId Id
        {
            get { return this.id; }
            set
            {
                this.id = value;
                this.NotifyOfPropertyChange(nameof(Id));
            }
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                this.NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string Avatar
        {
            get { return this.avatar; }
            set
            {
                this.avatar = value;
                this.NotifyOfPropertyChange(nameof(Avatar));
            }
        }

        public bool IsOwner
        {
            get { return this.isOwner; }
            set
            {
                this.isOwner = value;
                this.NotifyOfPropertyChange(nameof(IsOwner));
            }
        }

        /// <summary>
        /// Whether the person has an account; invitees without one only get an e-mail.
        /// </summary>
        public bool IsLorvinoUser
        {
            get { return this.isLorvinoUser; }
            set
            {
                this.isLorvinoUser = value;
                this.NotifyOfPropertyChange(nameof(IsLorvinoUser));
            }
        }

        /// <summary>
        /// Set while a change to this row is waiting for the server.
        /// </summary>
        public bool IsInProgress
        {
            get { return this.isInProgress; }
            set
            {
                this.isInProgress = value;
                this.NotifyOfPropertyChange(nameof(IsInProgress));
            }
        }

        public ContributionType ContributionType
        {
            get { return this.contributionType; }
            set
            {
                this.contributionType = value;
                this.NotifyOfPropertyChange(nameof(ContributionType));
            }
        }
    }
}
