/*
 * Code-behind that only loads the control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Lorvino.Desktop.UserControls
{
    public partial class JalleRioAdRibbon : UserControl
    {
        public JalleRioAdRibbon()
        {
            InitializeComponent();
        }
    }
}
