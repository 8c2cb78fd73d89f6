/*
 * Fades the updater window out over half a second before it really closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using MahApps.Metro.Controls;

namespace Lorvino.Desktop.Views
{
  /// <summary>
  /// Interaction logic for DownloadUpdaterView.xaml
  /// </summary>
  public partial class DownloadUpdaterView
  {
    private bool closeStoryBoardCompleted;

    public DownloadUpdaterView()
    {
      InitializeComponent();
      // A window's opacity fade only shows through when transparency is allowed.
      AllowsTransparency = true;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
      // The first close is cancelled and replaced by a 1-to-0 opacity fade. Its Completed handler
      // sets the flag and calls Close again, which then passes through.
      if (e.Cancel || closeStoryBoardCompleted) return;

      GlowBrush = null;

      var animation = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(0.5));

      animation.Completed += (s, _) =>
      {
        closeStoryBoardCompleted = true;
        Close();
      };

      BeginAnimation(OpacityProperty, animation);

      e.Cancel = true;
    }
  }
}
