/*
 * A MEF-exported child view model that holds the FollowHtml for the follow view.
 */
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels.Interfaces
{
    [InheritedExport]
    public interface IFollowViewModel : IChildViewModel
    {
        FollowHtml FollowHtml { get; set; }
    }
}
