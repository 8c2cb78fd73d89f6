namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The list of people a presentation is shared with.
    /// </summary>
    public interface ICollaboratorListViewModel
    {
    }
}
