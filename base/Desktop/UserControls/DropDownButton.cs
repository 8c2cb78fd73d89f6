using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// A button that opens its drop-down menu below itself when clicked; the menu lists its DataContext's
    /// ContextMenuItems, each shown by its Header and run as its command.
    /// </summary>
    public class DropDownButton : Button
    {
        public DropDownButton()
        {
            Content = "\u22EF";
            var itemStyle = new Style(typeof(MenuItem));
            itemStyle.Setters.Add(new Setter(HeaderedItemsControl.HeaderProperty, new Binding("Header")));
            itemStyle.Setters.Add(new Setter(MenuItem.CommandProperty, new Binding()));
            DropDown = new ContextMenu { ItemContainerStyle = itemStyle };
            DropDown.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ContextMenuItems"));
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
