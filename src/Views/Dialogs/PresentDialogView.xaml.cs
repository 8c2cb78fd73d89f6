/*
 * Loads its XAML layout and, whenever the FollowLink text box receives focus, selects that box's
 * entire text.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Lorvino.Desktop.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for PresentDialogView.xaml
    /// </summary>
    public partial class PresentDialogView : UserControl
    {
        public PresentDialogView()
        {
            InitializeComponent();
        }

        private void FollowUrlTextbox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.FollowLink.SelectAll();
        }
    }
}
