using System.Windows;
using System.Windows.Controls;

namespace Lorvino.Desktop.Views.Dialogs
{
    /// <summary>
    /// Interakciós logika a(z) CoreShareDialogView.xaml fájlhoz
    /// </summary>
    public partial class CoreShareDialogView : UserControl
    {
        public CoreShareDialogView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Selecting the whole read-only link on focus lets the user copy it in one step.
        /// </summary>
        private void CopyUrlTextbox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.CopyUrlTextbox.SelectAll();
        }
    }
}
