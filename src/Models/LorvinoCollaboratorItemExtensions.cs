/*
 * Extension methods that map collaborator data from sharing responses onto LorvinoCollaboratorItem
 * instances, and that mask email addresses. The item built from sharing information keeps the
 * server's owner flag, while an update from a permission result always clears ownership and the
 * in-progress state.
 */
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models;
using System.Text.RegularExpressions;

namespace Lorvino.Desktop.Models
{
    public static class LorvinoCollaboratorItemExtensions
    {
        /// <summary>
        /// Matches every character except dots and at-signs, so that masking keeps the shape of the
        /// address.
        /// </summary>
        private static Regex EmailObfuscatorRegex = new Regex("[^.@]");

        private const string EmailObfuscatorChar = "*";

        public static LorvinoCollaboratorItem ToLorvinoCollaboratorItem(
            this SharingInformation.LorvinoCollaborator collaborator,
            ICoreCollaboratorListViewModel collaboratorListViewModel)
        {
            var avatarUri = collaborator.Avatar.GetNotBlankAvatar();

            // Owners are treated as editors when working out the contribution type. The final
            // argument marks the item as the current user by comparing Ids with the list view
            // model.
            return new LorvinoCollaboratorItem(
                collaboratorListViewModel,
                collaborator.Email,
                ContributionTypeHelper.GetContributionType(collaborator.IsOwner || collaborator.IsEditor, false),
                collaborator.Id,
                collaborator.IsOwner,
                avatarUri,
                collaborator.Name,
                collaborator.Id == collaboratorListViewModel.CurrentUserId);
        }

        public static void UpdateBy(
            this LorvinoCollaboratorItem item,
            SetSharePermissionResult.LorvinoCollaborator collaborator)
        {
            // A valid Id marks the collaborator as a registered user and replaces the item's Id.
            // Otherwise the item keeps its previous Id and is flagged as not a user.
            if (collaborator.Id.IsValid())
            {
                item.Id = collaborator.Id;
                item.IsLorvinoUser = true;
            }
            else
            {
                item.IsLorvinoUser = false;
            }

            item.IsOwner = false;
            item.Avatar = collaborator.Avatar.GetNotBlankAvatar();
            item.Name = collaborator.Name;
            item.IsInProgress = false;
        }

        public static string Obfuscate(this string email)
        {
            // Empty and one-character strings are returned unchanged.
            if (email.Length <= 1)
            {
                return email;
            }

            return email.Substring(0, 1) + EmailObfuscatorRegex.Replace(email.Substring(1), EmailObfuscatorChar);
        }
    }
}
