using System.Windows;
using JalleRio.Windows.Core.ViewModels;
using MahApps.Metro.Controls;

namespace JalleRio.Windows.Desktop.Views
{
    /// <summary>
    /// The main window; files dropped on it go to the main shell view model when it takes them.
    /// </summary>
    public class MainShellViewBase : MetroWindow
    {
        public MainShellViewBase()
        {
            AllowDrop = true;
            Drop += OnFilesDropped;
        }

        private async void OnFilesDropped(object sender, DragEventArgs e)
        {
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            var viewModel = DataContext as MainShellViewModel;
            if (files != null && viewModel != null && viewModel.IsAnyFileDroppableCurrently(files))
            {
                await viewModel.FilesDroppedAsync(files);
            }
        }
    }
}
