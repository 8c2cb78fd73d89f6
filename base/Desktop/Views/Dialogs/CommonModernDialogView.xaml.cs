using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views.Dialogs
{
    /// <summary>
    /// The view of every CommonDialogViewModel: large image, title, two text lines and the dialog's buttons.
    /// </summary>
    public partial class CommonModernDialogView : UserControl
    {
        public CommonModernDialogView()
        {
            InitializeComponent();
        }
    }
}
