namespace JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus
{
    /// <summary>
    /// The progress of a long action on a presentation, as its status shows it.
    /// </summary>
    public interface ILorvinoStatusViewModel
    {
        /// <summary>
        /// From 0 to 100.
        /// </summary>
        double ProgressPercentage { get; set; }
    }
}
