using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views.Dialogs
{
    /// <summary>
    /// The view of the terms-of-use dialog: the product's icon, the text, a link to the terms and the accept button.
    /// </summary>
    public partial class TermsOfUseView : UserControl
    {
        public TermsOfUseView()
        {
            InitializeComponent();
        }
    }
}
