using System.Windows.Controls;


namespace Lorvino.Desktop.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for FeedbackDialogView.xaml
    /// </summary>
    public partial class FeedbackDialogView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the Cancel button is wired through its name.
        /// </summary>
        public FeedbackDialogView()
        {
            InitializeComponent();
        }
    }
}
