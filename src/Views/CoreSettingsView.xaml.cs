/*
 * Builds the settings view and exposes a static outer margin whose top equals
 * HomeView.MenuItemHeight, other sides zero.
 */
using System.Windows;
using System.Windows.Controls;
using JalleRio.Windows.Desktop.Views;

namespace Lorvino.Desktop.Views
{
    public partial class CoreSettingsView
    {
        public CoreSettingsView()
        {
            InitializeComponent();
        }

        public static readonly Thickness SettingsViewOuterMargin = new Thickness { Top = HomeView.MenuItemHeight };
    }
}
