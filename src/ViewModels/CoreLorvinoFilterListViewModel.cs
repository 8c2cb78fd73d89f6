/*
 * Filter list for the Core app that puts a "new" entry and a separator ahead of the predefined
 * filters and places inserted folders relative to that base block. It is exported as a single
 * shared instance under a string contract.
 */
using System.ComponentModel.Composition;
using System.Linq;
using JalleRio.Windows.Core.ViewModels.Filter;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Desktop.ViewModels
{
    /// <summary>
    /// Shared creation policy means every import of this contract gets the same instance.
    /// </summary>
    [Export("ILorvinoFilterListViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreLorvinoFilterListViewModel : LorvinoFilterListViewModel
    {
        
        public CoreLorvinoFilterListViewModel(IFolderStore folderStore,
                                            IAppDependentI18n appDependentI18n,
                                            ILocalizationManager localizationManager,
                                            IStructuredLogging structuredLogging,
                                            IDialogDisplayer dialogDisplayer, IConnectionHealthChecker connectionHealthChecker, 
                                            IUserAuthenticator userAuthenticator,
                                            ISchedulerHelper schedulerHelper)
            : base(folderStore, appDependentI18n, localizationManager, structuredLogging, dialogDisplayer, connectionHealthChecker, userAuthenticator, schedulerHelper)
        {
        }

        public override ILorvinoFilterViewModel[] BaseFilters
        {
            get
            {
                // A new array with new filter objects is built on each read; InsertFolder reads
                // this property only for its length.
                ILorvinoFilterViewModel[] specialCoreFilters = new ILorvinoFilterViewModel[]
                {
                    new LorvinoFilterViewModelNew(),
                                   new LorvinoFilterViewModelSeparator()
                };
                // The result is the new-entry filter, then the separator, then the predefined
                // filters, in that order.
                return specialCoreFilters.Concat(PredefinedFilters).ToArray();
            }
        }

        protected override void InsertFolder(LorvinoFilterViewModelFolder folder)
        {
            // Example: with 7 items and 4 base filters, the folder goes in at index 3; if the list
            // holds no more items than there are base filters, it goes in at index 0.
            Insert(Count > BaseFilters.Length ? Count - BaseFilters.Length : 0, folder);
        }
    }
}
