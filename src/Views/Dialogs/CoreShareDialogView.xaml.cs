using System.Windows;
using System.Windows.Controls;
using JalleRio.Windows.Common.Models;
using Lorvino.Desktop.ViewModels.Interfaces;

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

        private void CopyUrlTextbox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.CopyLink.SelectAll();
        }

        private void SelectedOnlinePrivacy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = this.DataContext as ICoreShareDialogViewModel;
            // Nothing happens when DataContext is another type, the item is not a privacy level,
            // or it equals the applied level.
            if (viewModel != null && this.SelectedOnlinePrivacy.SelectedItem is OnlinePrivacyLevels privacy && privacy != viewModel.AppliedOnlinePrivacyLevel)
            {
                viewModel.ApplyNewPrivacyAndCopyright(privacy, viewModel.SelectedCopyright);
            }
        }
    }
}
