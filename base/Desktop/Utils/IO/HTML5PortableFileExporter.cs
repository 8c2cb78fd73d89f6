/*
 * Binds the portable exporter to the HTML5 target type and passes every other dependency to the
 * base unchanged. The base then uses that target in its export name and in the creation arguments
 * it gives the portable file creator.
 */
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Desktop.Utils.IO
{
    /// <summary>
    /// Exports a portable package for the HTML5 player.
    /// </summary>
    public class HTML5PortableFileExporter : PortableFileExporter
    {
        /// <summary>
        /// With the target fixed here, TargetName reads as the extension followed by HTML5 in
        /// parentheses.
        /// </summary>
        public HTML5PortableFileExporter(PortableFileCreator portableFileCreator, IDialogDisplayer dialogDisplayer, IViewManager viewManager, IUriNavigator uriNavigator,
                                         ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter, I18n i18n, IExportLoggingHelper exportLoggingHelper,
                                         ISchedulerHelper schedulerHelper, IFakeProgressCreator fakeProgressCreator)
            : base(PortableTargetType.HTML5, portableFileCreator, dialogDisplayer, viewManager, uriNavigator, exportStatusViewModelGetter, i18n, exportLoggingHelper, schedulerHelper, fakeProgressCreator)
        {
        }
    }
}
