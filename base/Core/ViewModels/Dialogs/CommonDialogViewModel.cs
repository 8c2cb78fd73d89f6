using System;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A dialog with a large image, a title, two lines of text and up to three buttons (default, fallback, cancel);
    /// the button the user presses, or closing the dialog, becomes the dialog's result.
    /// </summary>
    public abstract class CommonDialogViewModel<TResult> : ScreenBase, IDialogViewModelBaseWithResult<TResult>
        where TResult : DialogResult
    {
        private Uri largeImage;
        private bool isLargeImageShaded;
        private string dialogTitle;
        private string firstTextLine;
        private string secondTextLine;
        private bool isDefaultButtonAvailable;
        private string defaultButtonText;
        private bool isFallbackButtonAvailable;
        private string fallbackButtonText;
        private bool hasResult;

        protected CommonDialogViewModel(ILocalizableViewModelHelper localizableViewModelHelper)
        {
        }

        /// <summary>
        /// The window the dialog is shown over.
        /// </summary>
        public abstract WindowId ParentWindowId { get; }

        public Uri LargeImage
        {
            get { return largeImage; }
            set
            {
                largeImage = value;
                NotifyOfPropertyChange(() => LargeImage);
            }
        }

        public bool IsLargeImageShaded
        {
            get { return isLargeImageShaded; }
            set
            {
                isLargeImageShaded = value;
                NotifyOfPropertyChange(() => IsLargeImageShaded);
            }
        }

        public string DialogTitle
        {
            get { return dialogTitle; }
            set
            {
                dialogTitle = value;
                DisplayName = value;
                NotifyOfPropertyChange(() => DialogTitle);
            }
        }

        public string FirstTextLine
        {
            get { return firstTextLine; }
            set
            {
                firstTextLine = value;
                NotifyOfPropertyChange(() => FirstTextLine);
            }
        }

        public string SecondTextLine
        {
            get { return secondTextLine; }
            set
            {
                secondTextLine = value;
                NotifyOfPropertyChange(() => SecondTextLine);
            }
        }

        public bool IsDefaultButtonAvailable
        {
            get { return isDefaultButtonAvailable; }
            set
            {
                isDefaultButtonAvailable = value;
                NotifyOfPropertyChange(() => IsDefaultButtonAvailable);
            }
        }

        public string DefaultButtonText
        {
            get { return defaultButtonText; }
            set
            {
                defaultButtonText = value;
                NotifyOfPropertyChange(() => DefaultButtonText);
            }
        }

        public bool IsFallbackButtonAvailable
        {
            get { return isFallbackButtonAvailable; }
            set
            {
                isFallbackButtonAvailable = value;
                NotifyOfPropertyChange(() => IsFallbackButtonAvailable);
            }
        }

        public string FallbackButtonText
        {
            get { return fallbackButtonText; }
            set
            {
                fallbackButtonText = value;
                NotifyOfPropertyChange(() => FallbackButtonText);
            }
        }

        /// <summary>
        /// What the dialog ended with; null while it is still open.
        /// </summary>
        public TResult Result { get; private set; }

        /// <summary>
        /// Turns the user's action into the dialog's result.
        /// </summary>
        public abstract TResult CreateNewResult(CommonUserAction dialogResult);

        public void DefaultButton()
        {
            if (IsDefaultButtonAvailable)
            {
                CloseWith(CommonUserAction.DefaultButton);
            }
        }

        public void FallbackButton()
        {
            if (IsFallbackButtonAvailable)
            {
                CloseWith(CommonUserAction.FallbackButton);
            }
        }

        public void Cancel()
        {
            CloseWith(CommonUserAction.Cancel);
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// A dialog closed without a button (its window closed, or its parent went away) ends as cancelled.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            if (close && !hasResult)
            {
                SetResult(CommonUserAction.Cancel);
            }
        }

        private void CloseWith(CommonUserAction userAction)
        {
            // The first action decides; a second click while the dialog is closing changes nothing.
            if (hasResult)
            {
                return;
            }

            SetResult(userAction);
            TryClose(userAction != CommonUserAction.Cancel);
        }

        private void SetResult(CommonUserAction userAction)
        {
            Result = CreateNewResult(userAction);
            hasResult = true;
            NotifyOfPropertyChange(() => Result);
        }
    }
}
