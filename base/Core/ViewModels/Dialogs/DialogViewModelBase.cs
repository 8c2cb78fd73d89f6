using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A dialog that ends with one of the user's actions: setting DialogResult makes the result and closes the
    /// dialog; closing it otherwise (its window closed, Alt+F4) ends it with the default action.
    /// </summary>
    public abstract class DialogViewModelBase<TResult, TUserAction> : ScreenBase, IDialogViewModelBaseWithResult<TResult>
        where TResult : DialogResult
    {
        private TUserAction dialogResult;

        protected DialogViewModelBase(ILocalizableViewModelHelper localizableViewModelHelper)
        {
            // The dialog shows its own title; the window gets none rather than the type's name.
            DisplayName = string.Empty;
        }

        /// <summary>
        /// The window the dialog is shown over.
        /// </summary>
        public abstract WindowId ParentWindowId { get; }

        /// <summary>
        /// Set by the view when the dialog was ended from the keyboard (Enter on its default button).
        /// </summary>
        public bool IsDialogClosedUsingTheKeyboard { get; set; }

        /// <summary>
        /// The user's action; the first one set decides the result and closes the dialog.
        /// </summary>
        public TUserAction DialogResult
        {
            get { return this.dialogResult; }
            set
            {
                if (Result != null)
                {
                    return;
                }

                this.dialogResult = value;
                SetResult();
                TryClose(true);
            }
        }

        public TResult Result { get; private set; }

        public abstract TResult CreateNewResult(TUserAction userAction);

        public virtual void Dispose()
        {
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            if (close && Result == null)
            {
                SetResult();
            }
        }

        private void SetResult()
        {
            Result = CreateNewResult(this.dialogResult);
            NotifyOfPropertyChange(nameof(Result));
        }
    }
}
