using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Lorvino.Desktop.Views.Dialogs
{
    public partial class CoreConflictResolutionView
    {
        /// <summary>
        /// Layout comes entirely from the XAML; no behaviour is added here.
        /// </summary>
        public CoreConflictResolutionView()
        {
            InitializeComponent();
        }
    }
}
