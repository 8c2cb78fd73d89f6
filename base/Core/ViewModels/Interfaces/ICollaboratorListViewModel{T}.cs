namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The collaborator list, filled from the sharing information of one presentation.
    /// </summary>
    public interface ICollaboratorListViewModel<TSharingInformation>
    {
    }
}
