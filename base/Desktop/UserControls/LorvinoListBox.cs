/*
 * A single-selection list box whose items wrap into rows and whose selection is copied into each
 * card view model's IsSelected flag. Items that are not card view models are still listed but get
 * no flag.
 */
using System.Windows;
using System.Windows.Controls;
using JalleRio.Windows.Core.Interfaces;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// Lists the cards of presentations in rows that wrap; the selected card knows it is selected.
    /// </summary>
    public class LorvinoListBox : ListBox
    {
        public LorvinoListBox()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            SelectionMode = SelectionMode.Single;
            // Without a horizontal scroll bar, the WrapPanel is given the list's width, so items
            // wrap instead of forming one long row.
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            foreach (var removedItem in e.RemovedItems)
            {
                var lorvinoCard = removedItem as ILorvinoCardViewModel;
                if (lorvinoCard != null)
                {
                    lorvinoCard.IsSelected = false;
                }
            }

            foreach (var addedItem in e.AddedItems)
            {
                var lorvinoCard = addedItem as ILorvinoCardViewModel;
                if (lorvinoCard != null)
                {
                    lorvinoCard.IsSelected = true;
                }
            }
        }
    }
}
