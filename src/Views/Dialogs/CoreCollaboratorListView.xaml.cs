/*
 * Turns clicks in a collaborator list into calls on its CoreCollaboratorListViewModel. Each
 * handler reads the clicked element's DataContext, either a ContributionType or a
 * LorvinoCollaboratorItem, and forwards it. Permission changes and removals are awaited. Five
 * dependency properties expose margins and brushes so the list's look can be set from outside.
 */
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Desktop.ViewModels.Dialogs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorvino.Desktop.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for CoreCollaboratorListView.xaml
    /// </summary>
    public partial class CoreCollaboratorListView : UserControl
    {
        public CoreCollaboratorListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resolved from DataContext on every access, so handlers reach whichever view model is
        /// current; any other DataContext type gives null.
        /// </summary>
        private CoreCollaboratorListViewModel ViewModel => DataContext as CoreCollaboratorListViewModel;

        private void ContributorType_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext must be a boxed ContributionType, as the direct
            // cast requires.
            ViewModel.SelectedContributorType = (ContributionType)((FrameworkElement)sender).DataContext;
        }

        private async void ChangeCollaboratorPermissions_Click(object sender, RoutedEventArgs e)
        {
            var item = (LorvinoCollaboratorItem)((FrameworkElement)sender).DataContext;
            // Toggles the role: an editor becomes a viewer, and any other type, viewer included,
            // becomes an editor.
            await ViewModel.ChangeCollaboratorPermissions(item, item.ContributionType == ContributionType.editor ? ContributionType.viewer : ContributionType.editor);
        }

        private async void RemoveCollaborator_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext must be the LorvinoCollaboratorItem to remove.
            await ViewModel.RemoveCollaborator((LorvinoCollaboratorItem)((FrameworkElement)sender).DataContext);
        }

        #region Properties

        /// <summary>
        /// Defaults to a zero Thickness on every side.
        /// </summary>
        public static readonly DependencyProperty InnerMarginProperty = DependencyProperty.Register(
            "InnerMargin", typeof(Thickness), typeof(CoreCollaboratorListView), new PropertyMetadata(new Thickness()));

        public Thickness InnerMargin
        {
            get { return (Thickness)GetValue(InnerMarginProperty); }
            set { SetValue(InnerMarginProperty, value); }
        }

        /// <summary>
        /// Defaults to a transparent brush, so no inner border colour shows unless one is set.
        /// </summary>
        public static readonly DependencyProperty InnerBorderBrushProperty = DependencyProperty.Register(
            "InnerBorderBrush",
            typeof(Brush),
            typeof(CoreCollaboratorListView),
            new PropertyMetadata(Brushes.Transparent));

        public Brush InnerBorderBrush
        {
            get { return (Brush)GetValue(InnerBorderBrushProperty); }
            set { SetValue(InnerBorderBrushProperty, value); }
        }

        /// <summary>
        /// default(Thickness) is zero on every side, matching the InnerMargin default.
        /// </summary>
        public static readonly DependencyProperty CollaboratorListMarginProperty = DependencyProperty.Register(
            "CollaboratorListMargin", typeof(Thickness), typeof(CoreCollaboratorListView), new PropertyMetadata(default(Thickness)));

        public Thickness CollaboratorListMargin
        {
            get { return (Thickness)GetValue(CollaboratorListMarginProperty); }
            set { SetValue(CollaboratorListMarginProperty, value); }
        }

        /// <summary>
        /// default(Brush) is null, so the list border has no brush until one is assigned.
        /// </summary>
        public static readonly DependencyProperty ListBorderBrushProperty = DependencyProperty.Register(
            "ListBorderBrush", typeof(Brush), typeof(CoreCollaboratorListView), new PropertyMetadata(default(Brush)));

        public Brush ListBorderBrush
        {
            get { return (Brush)GetValue(ListBorderBrushProperty); }
            set { SetValue(ListBorderBrushProperty, value); }
        }

        /// <summary>
        /// Zero on every side by default, like the other margins.
        /// </summary>
        public static readonly DependencyProperty ListInnerMarginProperty = DependencyProperty.Register(
           "ListInnerMargin", typeof(Thickness), typeof(CoreCollaboratorListView), new PropertyMetadata(default(Thickness)));

        public Thickness ListInnerMargin
        {
            get { return (Thickness)GetValue(ListInnerMarginProperty); }
            set { SetValue(ListInnerMarginProperty, value); }
        }

        #endregion
    }
}
