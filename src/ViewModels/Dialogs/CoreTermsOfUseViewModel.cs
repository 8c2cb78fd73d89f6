/*
 * Specializes the terms-of-use dialog view model only by supplying the application's 128x128 icon
 * as the dialog icon, passing logging, navigation, dialog display and localization straight
 * through to the base class.
 */
using System;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.ViewModels.Dialogs;

namespace Lorvino.Desktop.ViewModels.Dialogs
{
    public class CoreTermsOfUseViewModel : TermsOfUseViewModel
    {
        public CoreTermsOfUseViewModel(IStructuredLogging structuredLogging, IUriNavigator uriNavigator, IDialogDisplayer dialogDisplayer, I18n i18n)
            : base(structuredLogging, uriNavigator, dialogDisplayer, i18n)
        {
        }

        public override Uri TermsOfUseDialogIconUri => CoreResources.AppIcon_128x128;
    }
}
