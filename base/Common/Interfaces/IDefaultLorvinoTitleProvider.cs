using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Gives the title of a presentation that has no name of its own.
    /// </summary>
    [InheritedExport]
    public interface IDefaultLorvinoTitleProvider
    {
        string Title { get; }
    }
}
