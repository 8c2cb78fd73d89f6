/*
 * Code-behind whose constructor only loads the update view's XAML markup.
 */
namespace Lorvino.Desktop.Views
{
    public partial class UpdateView
    {
        public UpdateView()
        {
            InitializeComponent();
        }
    }
}
