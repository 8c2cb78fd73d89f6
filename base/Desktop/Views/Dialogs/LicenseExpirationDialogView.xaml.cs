using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views.Dialogs
{
    /// <summary>
    /// The view of the licence dialog: title, description and its three buttons.
    /// </summary>
    public partial class LicenseExpirationDialogView : UserControl
    {
        public LicenseExpirationDialogView()
        {
            InitializeComponent();
        }
    }
}
