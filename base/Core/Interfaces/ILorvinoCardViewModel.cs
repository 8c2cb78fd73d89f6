namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// The card of one presentation in the home screen's list.
    /// </summary>
    public interface ILorvinoCardViewModel
    {
    }
}
