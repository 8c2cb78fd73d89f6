/*
 * Window that hosts a Lorvino child view model. On activation it calls FocusOnContent on its
 * editor content. Its own FocusOnContent simulates a mouse click just inside the editor's top-left
 * corner.
 */
using System;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Utils.UI;
using JalleRio.Windows.Desktop.Views;

namespace Lorvino.Desktop.Views
{
  public partial class CoreLorvinoWindow 
  {
    public CoreLorvinoWindow(IChildViewModel lorvinoViewModel) : base(lorvinoViewModel)
    {
      InitializeComponent();
    }

    public override void FocusOnContent()
    {
      try
      {
        CoreEditorView lorvinoContentElement = LorvinoContent as CoreEditorView;
        if (lorvinoContentElement != null)
        {
          // The point (3, 3) in editor coordinates is converted to window coordinates and then to
          // screen pixels, because SendClick takes screen positions.
          var topLeft = lorvinoContentElement.TranslatePoint(new System.Windows.Point(3, 3), this);
          var point = PointToScreen(topLeft);

          // Any exception is swallowed.
          MouseSimulator.SendClick((int) point.X, (int) point.Y);
        }
      }
      catch
      {
      }
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);

      (LorvinoContent as CoreEditorView)?.FocusOnContent();
    }
  }
}
