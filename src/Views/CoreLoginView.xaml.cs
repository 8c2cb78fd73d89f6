/*
 * Code-behind for the login view; besides building its XAML, it selects all of the user name box's
 * text on a double-click.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvino.Desktop.Views
{
    /// <summary>
    /// Interaction logic for CoreLoginView.xaml
    /// </summary>
    public partial class CoreLoginView : UserControl
    {
        public CoreLoginView()
        {
            InitializeComponent();
        }

        private void UserName_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
          (sender as TextBox).SelectAll();
        }
    }
}
