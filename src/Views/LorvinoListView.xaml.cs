using System.Windows.Controls;

namespace Lorvino.Desktop.Views
{
    /// <summary>
    /// Interaction logic for LorvinoListView.xaml
    /// </summary>
    public partial class LorvinoListView
    {
        /// <summary>
        /// This view is markup only and has no code-behind logic.
        /// </summary>
        public LorvinoListView()
        {
            InitializeComponent();
        }
    }
}
