/*
 * Loads the control's XAML layout and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace Lorvino.Desktop.Views.Dialogs
{
    public partial class CoreExportPresentationDialogView : UserControl {
        public CoreExportPresentationDialogView () {
            InitializeComponent ();
        }
    }
}
