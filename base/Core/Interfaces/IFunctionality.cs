namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// An action offered on a presentation (export, share ...).
    /// </summary>
    public interface IFunctionality
    {
        bool IsAvailable { get; }
    }
}
