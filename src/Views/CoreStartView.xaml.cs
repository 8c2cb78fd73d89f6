using System.Windows.Controls;

namespace Lorvino.Desktop.Views
{
    /// <summary>
    /// Interaction logic for CoreStartView.xaml
    /// </summary>
    public partial class CoreStartView
    {
        /// <summary>
        /// This is a host whose ActiveItem control holds the current start screen.
        /// </summary>
        public CoreStartView()
        {
            InitializeComponent();
        }
    }
}
