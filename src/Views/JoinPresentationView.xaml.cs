/*
 * Code-behind whose constructor only loads the join-presentation view's XAML markup.
 */
namespace Lorvino.Desktop.Views
{
    public partial class JoinPresentationView
    {
        public JoinPresentationView()
        {
            InitializeComponent();
        }
    }
}
