// Stand-in for the WPF platform part of Caliburn.Micro; the rest is the served Caliburn.Micro.Core.
namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows and dialogs.
    /// </summary>
    public interface IWindowManager
    {
    }
}
