using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Core.Models.Platform
{
    /// <summary>
    /// Names a window of the app: the main window, the editor window of one presentation, or the
    /// window following one remote presentation.
    /// </summary>
    public sealed class WindowId : TextId<WindowId>
    {
        public static readonly WindowId MainWindow = new WindowId("main");

        private WindowId(string value)
            : base(value)
        {
        }

        public static WindowId CreateLorvinoWindowId(Lid lid)
        {
            return new WindowId("lorvino:" + lid?.Value);
        }

        public static WindowId CreateFollowWindowId(FollowHtml followHtml)
        {
            return new WindowId("follow:" + followHtml?.Url);
        }
    }
}
