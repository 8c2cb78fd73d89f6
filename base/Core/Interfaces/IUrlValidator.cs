using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Tells the online service's links apart from other text.
    /// </summary>
    [InheritedExport]
    public interface IUrlValidator
    {
        bool IsLorvinoUrl(string url);

        FollowUrlValidationResult IsFollowUrl(string url);
    }
}
