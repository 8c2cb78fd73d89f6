using System.Windows.Controls;

namespace Lorvino.Desktop.Views
{
    /// <summary>
    /// The bar above the list of presentations; its elements are named for LorvinoListHeaderViewModel.
    /// </summary>
    public partial class LorvinoListHeaderView : UserControl
    {
        public LorvinoListHeaderView()
        {
            InitializeComponent();
        }
    }
}
