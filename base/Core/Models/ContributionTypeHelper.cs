namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// Picks a collaborator's contribution type from their permissions.
    /// </summary>
    public static class ContributionTypeHelper
    {
        /// <summary>
        /// Editing wins over commenting; with neither the collaborator is a viewer.
        /// </summary>
        public static ContributionType GetContributionType(bool canEdit, bool canComment)
        {
            if (canEdit)
            {
                return ContributionType.editor;
            }

            return canComment ? ContributionType.commenter : ContributionType.viewer;
        }
    }
}
