using System;
using System.Runtime.CompilerServices;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// A message box being set up; the With* members add to it and return it, awaiting it shows it.
    /// </summary>
    public interface IFluentMessageBox
    {
        IFluentMessageBox WithParent(WindowId parentWindowId);

        IFluentMessageBox WithImage(MessageBoxImage image);

        IFluentMessageBox WithImage(Uri source, double width, double height);

        IFluentMessageBox WithWarningImage();

        /// <summary>
        /// Adds the default button, labelled OK.
        /// </summary>
        IFluentMessageBox WithOkButton(I18n i18n, bool preventCollapsing = false);

        IFluentMessageBox WithDefaultButton(I18nString text);

        IFluentMessageBox WithCancelButton(I18nString text);

        TaskAwaiter<MessageBoxResult> GetAwaiter();
    }
}
