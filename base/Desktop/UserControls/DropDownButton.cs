using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// A button that opens its drop-down menu below itself when clicked.
    /// </summary>
    public class DropDownButton : Button
    {
        public DropDownButton()
        {
            Content = "\u22EF";
            DropDown = new ContextMenu();
            DropDown.Closed += (sender, e) => DropDownClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised before the menu opens.
        /// </summary>
        public event EventHandler DropDownOpening;

        public event EventHandler DropDownClosed;

        public ContextMenu DropDown { get; }

        protected override void OnClick()
        {
            base.OnClick();

            DropDownOpening?.Invoke(this, EventArgs.Empty);
            DropDown.PlacementTarget = this;
            DropDown.Placement = PlacementMode.Bottom;
            DropDown.IsOpen = true;
        }
    }
}
