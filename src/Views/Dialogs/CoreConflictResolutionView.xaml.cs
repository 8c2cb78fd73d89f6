using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Lorvino.Desktop.ViewModels.Dialogs;

namespace Lorvino.Desktop.Views.Dialogs
{
    public partial class CoreConflictResolutionView
    {
        /// <summary>
        /// Layout comes entirely from the XAML; Dialog_Click passes the dialog's choice on.
        /// </summary>
        public CoreConflictResolutionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A button of the dialog (not one of its check boxes) has chosen: its choice ends the view model's dialog.
        /// </summary>
        private void Dialog_Click(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is Button))
            {
                return;
            }

            var viewModel = (CoreConflictResolutionViewModel)DataContext;
            viewModel.IsDialogClosedUsingTheKeyboard = Dialog.IsDialogClosedUsingTheKeyboard;
            viewModel.DialogResult = Dialog.Result;
        }
    }
}
