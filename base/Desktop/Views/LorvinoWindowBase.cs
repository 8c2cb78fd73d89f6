using System.Windows;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Views
{
    /// <summary>
    /// The window of a child view model, such as a presentation's editor.
    /// </summary>
    public class LorvinoWindowBase : Window, ILorvinoWindow
    {
        public LorvinoWindowBase(IChildViewModel lorvinoViewModel)
        {
            DataContext = lorvinoViewModel;
            Width = 1280;
            Height = 800;
            MinWidth = 800;
            MinHeight = 600;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Loaded += (sender, e) => FocusOnContent();
        }

        /// <summary>
        /// The view shown in the window.
        /// </summary>
        public FrameworkElement LorvinoContent => Content as FrameworkElement;

        public virtual void FocusOnContent()
        {
            LorvinoContent?.Focus();
        }
    }
}
