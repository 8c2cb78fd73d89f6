/*
 * Sets up the splash screen window with the application's icon and title, read through extension
 * methods on Application.Current.
 */
using MahApps.Metro.Controls;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using System.Windows;

namespace Lorvino.Desktop.Views
{
    /// <summary>
    /// Interaction logic for CoreSplashScreenView.xaml
    /// </summary>
    public partial class CoreSplashScreenView
    {
        public CoreSplashScreenView()
        {
            InitializeComponent();

            Icon = Application.Current.GetIcon();

            Title = Application.Current.GetTitle();
        }

        /// <summary>
        /// When the DataContext is an ISplashScreenViewModel, it gets the same title as
        /// DisplayName; other contexts are ignored.
        /// </summary>
        private void SplashScreen_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = DataContext as ISplashScreenViewModel;
            if (viewModel != null)
            {
                viewModel.DisplayName = Application.Current.GetTitle();
            }
        }
    }
}
