using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// How a presentation is shared: its collaborators, its privacy and what the current user may
    /// change.
    /// </summary>
    public class SharingInformation
    {
        public LorvinoCollaborator[] Editors { get; set; }

        public LorvinoCollaborator[] Viewers { get; set; }

        /// <summary>
        /// Whether the current user owns the presentation.
        /// </summary>
        public bool IsOwner { get; set; }

        public bool CanInviteForEdit { get; set; }

        public bool CanRemoveCollaborator { get; set; }

        /// <summary>
        /// Online privacy as the server names it: private, hidden or public.
        /// </summary>
        public string Privacy { get; set; }

        /// <summary>
        /// Whether others may reuse the presentation.
        /// </summary>
        public bool Copyright { get; set; }

        public string CanonicalLandingUrlShort { get; set; }

        /// <summary>
        /// One person the presentation is shared with.
        /// </summary>
        public class LorvinoCollaborator
        {
            public UserId Id { get; set; }

            public string Email { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// Address of the avatar image; may be blank.
            /// </summary>
            public string Avatar { get; set; }

            public bool IsOwner { get; set; }

            public bool IsEditor { get; set; }
        }
    }
}
