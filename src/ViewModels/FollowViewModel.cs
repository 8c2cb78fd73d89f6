/*
 * Child screen view model that holds a FollowHtml value and derives its window identifier from
 * that value.
 */
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels
{
	public class FollowViewModel : ScreenBase, IFollowViewModel, IChildViewModel
	{
		public WindowId WindowId
		{
			// Computed on each read, so the id follows whatever FollowHtml currently holds.
			get { return WindowId.CreateFollowWindowId(FollowHtml); }
		}

		public FollowHtml FollowHtml { get; set; }
	}
}
