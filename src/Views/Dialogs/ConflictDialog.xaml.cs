/*
 * Shows a conflict between a local and an online edit and records the user's choice. The host
 * fills the text and IsLocalNewer dependency properties. Each button handler then writes two
 * outputs: IsDialogClosedUsingTheKeyboard first and Result second. CoreConflictResolutionView
 * reads both from this control after a click and hands them to its view model, so every handler
 * that reports a choice has to set both.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Lorvino.Desktop.Models;

namespace Lorvino.Desktop.Views.Dialogs
{
    public partial class ConflictDialog : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered without metadata, so it holds the enum's default value until one of the click
        /// handlers assigns a strategy.
        /// </summary>
        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register("Result", typeof(CoreConflictResolutionStrategy), typeof(ConflictDialog));

        public CoreConflictResolutionStrategy Result {
            get { return (CoreConflictResolutionStrategy) GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        /// <summary>
        /// Taken from the clicked button's IsDefaulted, which is true when that button is the one
        /// Enter activates, so a mouse click on that button sets it as well.
        /// </summary>
        public static readonly DependencyProperty IsDialogClosedUsingTheKeyboardProperty = DependencyProperty.Register("IsDialogClosedUsingTheKeyboard", typeof (bool), typeof (ConflictDialog));

        public bool IsDialogClosedUsingTheKeyboard {
            get { return (bool) GetValue (IsDialogClosedUsingTheKeyboardProperty); }
            set { SetValue (IsDialogClosedUsingTheKeyboardProperty, value); }
        }

        /// <summary>
        /// Title, Question and the two modification texts are inputs for the XAML; the code-behind
        /// only exposes them and never reads them.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ConflictDialog));

        public string Title {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty QuestionProperty = DependencyProperty.Register("Question", typeof(string), typeof(ConflictDialog));

        public string Question {
            get { return (string)GetValue(QuestionProperty); }
            set { SetValue(QuestionProperty, value); }
        }

        public static readonly DependencyProperty LocalModificationTextProperty = DependencyProperty.Register("LocalModificationText", typeof(string), typeof(ConflictDialog));

        public string LocalModificationText {
            get { return (string)GetValue(LocalModificationTextProperty); }
            set { SetValue(LocalModificationTextProperty, value); }
        }

        public static readonly DependencyProperty OnlineModificationTextProperty = DependencyProperty.Register("OnlineModificationText", typeof(string), typeof(ConflictDialog));

        public string OnlineModificationText {
            get { return (string)GetValue(OnlineModificationTextProperty); }
            set { SetValue(OnlineModificationTextProperty, value); }
        }

        public static readonly DependencyProperty IsLocalNewerProperty = DependencyProperty.Register("IsLocalNewer", typeof(bool), typeof(ConflictDialog));

        public bool IsLocalNewer {
            get { return (bool)GetValue(IsLocalNewerProperty); }
            set { SetValue(IsLocalNewerProperty, value); }
        }

        public ConflictDialog() {
            InitializeComponent();
        }

        private void BothButton_Click(object sender, RoutedEventArgs e) {
            SetIsDialogClosedUsingTheKeyboard (e);
            Result = CoreConflictResolutionStrategy.KeepBoth;
        }

        /// <summary>
        /// Both boxes checked keep both versions; with none checked the click is handled here and chooses nothing.
        /// </summary>
        private void KeepSelectedButton_Click(object sender, RoutedEventArgs e) {
            // IsChecked is a nullable bool; comparing it with true counts an indeterminate box as
            // unchecked.
            bool local = DesktopOption.IsChecked == true, online = OnlineOption.IsChecked == true;
            if (!local && !online) {
                // Marking the routed event handled stops ordinary handlers further up the route,
                // so an outer Click listener does not see a click that chose nothing.
                e.Handled = true;
                return;
            }
            SetIsDialogClosedUsingTheKeyboard (e);
            // Desktop only gives KeepOfflineVersion, online only gives KeepOnlineVersion, and both
            // checked give KeepBoth, the same as the Both button.
            Result = local && online ? CoreConflictResolutionStrategy.KeepBoth
                : local ? CoreConflictResolutionStrategy.KeepOfflineVersion : CoreConflictResolutionStrategy.KeepOnlineVersion;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            SetIsDialogClosedUsingTheKeyboard (e);
            Result = CoreConflictResolutionStrategy.Cancel;
        }

        private void KeepOfflineButton_Click(object sender, RoutedEventArgs e) {
            SetIsDialogClosedUsingTheKeyboard (e);
            Result = CoreConflictResolutionStrategy.KeepOfflineVersion;
        }

        private void KeepOnlineButton_Click(object sender, RoutedEventArgs e) {
            SetIsDialogClosedUsingTheKeyboard (e);
            Result = CoreConflictResolutionStrategy.KeepOnlineVersion;
        }

        private void SetIsDialogClosedUsingTheKeyboard (RoutedEventArgs e) {
            // Casts the event's original source, so the event must originate on a Button itself.
            IsDialogClosedUsingTheKeyboard = ((Button) e.OriginalSource).IsDefaulted;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when the argument is
        /// omitted.
        /// </summary>
        protected void OnPropertyChanged ([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
        }
    }
}
