/*
 * Extends the object factory so that it can build a follow view model from FollowHtml.
 */
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;

namespace Lorvino.Desktop.Interfaces
{
    public interface ICoreObjectFactory : IObjectFactory
    {
        IFollowViewModel CreateFollowVM(FollowHtml followHtml);
    }
}
