using System.Windows.Controls;


namespace Lorvino.Desktop.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for FeedbackDialogView.xaml
    /// </summary>
    public partial class FeedbackDialogView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the buttons and the text box are wired through their names.
        /// </summary>
        public FeedbackDialogView()
        {
            InitializeComponent();
        }
    }
}
