using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace JalleRio.Windows.Desktop.Views
{
    /// <summary>
    /// The view of the home screen. A derived view that has a panel named SidebarInsideContent gets
    /// the sidebar's content there, named for the home view model: the sidebar toggle, the nodes,
    /// the settings and the filter list.
    /// </summary>
    public class HomeView : UserControl
    {
        /// <summary>
        /// The height of a button of the sidebar's menu.
        /// </summary>
        public const double MenuItemHeight = 32;

        /// <summary>
        /// The width the sidebar shrinks to when closed, which leaves its toggle in view.
        /// </summary>
        public double SidebarClosedWidth { get; set; } = 40;

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            var sidebar = FindName("SidebarInsideContent") as Panel;
            if (sidebar != null && sidebar.Children.Count == 0)
            {
                FillSidebar(sidebar);
            }
        }

        private void FillSidebar(Panel sidebar)
        {
            var content = new StackPanel { Background = SystemColors.ControlBrush, MinWidth = SidebarClosedWidth };
            content.Children.Add(CreateButton("ToggleSidebar", "\u2630", HorizontalAlignment.Left));
            content.Children.Add(CreateButton("AllPrezisSelected", "All presentations", HorizontalAlignment.Stretch));
            content.Children.Add(CreateButton("LocalPrezisSelected", "On this computer", HorizontalAlignment.Stretch));
            content.Children.Add(CreateButton("SyncedPrezisSelected", "Synced presentations", HorizontalAlignment.Stretch));

            var filters = new ListBox { Name = "Filters", DisplayMemberPath = "Name", BorderThickness = new Thickness(0), Margin = new Thickness(12, 0, 0, 0) };
            filters.SetBinding(Selector.SelectedItemProperty, new Binding("Filters.SelectedFilter") { Mode = BindingMode.TwoWay });
            Register(filters);
            content.Children.Add(filters);

            content.Children.Add(CreateButton("ShowSettings", "Settings", HorizontalAlignment.Stretch));
            sidebar.Children.Add(content);
        }

        private Button CreateButton(string name, string text, HorizontalAlignment alignment)
        {
            var button = new Button { Name = name, Content = text, HorizontalAlignment = alignment, HorizontalContentAlignment = HorizontalAlignment.Left, MinHeight = MenuItemHeight, Padding = new Thickness(8, 4, 8, 4) };
            Register(button);
            return button;
        }

        /// <summary>
        /// The view's name scope holds the names the view model binder looks for.
        /// </summary>
        private void Register(FrameworkElement element)
        {
            var nameScope = NameScope.GetNameScope(this);
            if (nameScope != null && nameScope.FindName(element.Name) == null)
            {
                nameScope.RegisterName(element.Name, element);
            }
        }
    }
}
