/*
 * Code-behind for the main shell view. It only loads the components defined in its XAML.
 */
using System.Windows;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Lorvino.Desktop.Properties;
using JalleRio.Windows.Desktop.Views;

namespace Lorvino.Desktop.Views
{
  public partial class CoreMainShellView 
  {
    public CoreMainShellView()
    {
      InitializeComponent();
    }
  }
}
