/*
 * Connects a card's drop-down menu to the card's view model. When the menu opens, the drop-down
 * takes the card's view model as its DataContext and the view model is told the menu is visible.
 * When it closes, the view model is told the menu is hidden. Each handler finds the view model
 * through GetViewModel and skips the call when there is none.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Desktop.UserControls;

namespace Lorvino.Desktop.Assets.Styles
{
    public partial class CoreLorvinoCardStyles
    {
        private void PopoverContextMenuOpening(object sender, EventArgs e)
        {
            var viewModel = GetViewModel(sender);
            var contextMenu = (sender as DropDownButton)?.DropDown;

            if (contextMenu != null)
            {
                // This lets bindings inside the drop-down see the card's view model. A null view
                // model is assigned too, which clears the drop-down's context.
                contextMenu.DataContext = viewModel;
            }

            if (viewModel != null)
            {
                viewModel.SetContextMenuVisible(true);
            }
        }

        private void PopoverContextMenuClosed(object sender, EventArgs e)
        {
            var viewModel = GetViewModel(sender);
            if (viewModel != null)
            {
                viewModel.SetContextMenuVisible(false);
            }
        }

        /// <summary>
        /// Returns null unless the element's DataContext is an ILorvinoCardViewModel.
        /// </summary>
        private ILorvinoCardViewModel GetViewModel(object element)
        {
            var frameworkElement = element as FrameworkElement;
            return frameworkElement?.DataContext as ILorvinoCardViewModel;
        }
    }
}
