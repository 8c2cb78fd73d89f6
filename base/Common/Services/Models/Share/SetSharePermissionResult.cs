using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// Answer to inviting a collaborator or changing a collaborator's permission.
    /// </summary>
    public class SetSharePermissionResult
    {
        /// <summary>
        /// The collaborator as the server now knows them; null when the change failed.
        /// </summary>
        public LorvinoCollaborator Collaborator { get; set; }

        public bool IsSucceeded()
        {
            return Collaborator != null;
        }

        /// <summary>
        /// The invited or changed person. Id is invalid when the address has no account.
        /// </summary>
        public class LorvinoCollaborator
        {
            public UserId Id { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// Address of the avatar image; may be blank.
            /// </summary>
            public string Avatar { get; set; }
        }
    }
}
