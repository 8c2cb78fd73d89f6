using System.Windows;
using System.Windows.Media;
using JalleRio.Windows.Desktop.Utils.App;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// The title and icon of the running program, for the windows that show them.
    /// </summary>
    public static class ApplicationExtensions
    {
        public static string GetTitle(this Application application)
        {
            return (application as LorvinoApplicationBase)?.Title;
        }

        public static ImageSource GetIcon(this Application application)
        {
            return (application as LorvinoApplicationBase)?.AppIcon;
        }
    }
}
