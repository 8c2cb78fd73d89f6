/*
 * Code-behind for a view whose only work is building its XAML-defined content in the constructor.
 */
using System.Windows.Controls;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Views;

namespace Lorvino.Desktop.Views
{
    /// <summary>
    /// Interaction logic for CoreDefaultContentView.xaml
    /// </summary>
    public partial class CoreDefaultContentView
    {
        public CoreDefaultContentView()
        {
            InitializeComponent();
        }
    }
}
