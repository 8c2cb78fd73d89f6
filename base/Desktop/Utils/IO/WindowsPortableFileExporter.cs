/*
 * Fixes the export target to the Windows player and passes every other collaborator it receives
 * straight to the base exporter, which does the work. The class adds no behaviour of its own.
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
    /// Exports a portable package for the Windows player.
    /// </summary>
    public class WindowsPortableFileExporter : PortableFileExporter
    {
        /// <summary>
        /// The arguments to the base constructor must follow its parameter order. Only the target
        /// type is supplied here rather than received, so whatever builds this class must provide
        /// the other nine services.
        /// </summary>
        public WindowsPortableFileExporter(PortableFileCreator portableFileCreator, IDialogDisplayer dialogDisplayer, IViewManager viewManager, IUriNavigator uriNavigator,
                                           ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter, I18n i18n, IExportLoggingHelper exportLoggingHelper,
                                           ISchedulerHelper schedulerHelper, IFakeProgressCreator fakeProgressCreator)
            : base(PortableTargetType.Windows, portableFileCreator, dialogDisplayer, viewManager, uriNavigator, exportStatusViewModelGetter, i18n, exportLoggingHelper, schedulerHelper, fakeProgressCreator)
        {
        }
    }
}
