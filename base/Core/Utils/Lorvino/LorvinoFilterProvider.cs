/*
 * Holds one shared current filter for the presentation list. It can be one of three fixed filters
 * built at construction, or any selectable filter passed in. A change is published on
 * CurrentFilterChanged only when the filter really changes. Subscribers get no value for the
 * starting filter, so they should read CurrentFilter first.
 */
using System;
using System.ComponentModel.Composition;
using System.Reactive.Subjects;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels.Filter;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Starts with all presentations shown.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LorvinoFilterProvider : ILorvinoFilterProvider
    {
        private readonly ILorvinoFilterViewModel allPrezisFilter;
        private readonly ILorvinoFilterViewModel localPrezisFilter;
        private readonly ILorvinoFilterViewModel syncedPrezisFilter;
        private readonly Subject<ILorvinoFilterViewModel> currentFilterChanged = new Subject<ILorvinoFilterViewModel>();
        private ILorvinoFilterViewModel currentFilter;

        public LorvinoFilterProvider(IAppDependentI18n appDependentI18n)
        {
            // All three filters share the All filter type and differ only in the list view; the
            // all-presentations view leaves out deleted synced ones.
            this.allPrezisFilter = new LorvinoFilterViewModel(appDependentI18n.I18n.AllPrezis, LorvinoFilterType.All, LorvinoListView.LocalAndNonDeletedSyncedPrezis);
            this.localPrezisFilter = new LorvinoFilterViewModel(appDependentI18n.I18n.LocalPrezis, LorvinoFilterType.All, LorvinoListView.LocalPrezis);
            this.syncedPrezisFilter = new LorvinoFilterViewModel(appDependentI18n.SyncedPrezisFilterName, LorvinoFilterType.All, LorvinoListView.SyncedPrezis);
            this.currentFilter = this.allPrezisFilter;
        }

        public ILorvinoFilterViewModel CurrentFilter => this.currentFilter;

        public IObservable<ILorvinoFilterViewModel> CurrentFilterChanged => this.currentFilterChanged;

        public void ShowAllPrezis()
        {
            ShowFilter(this.allPrezisFilter);
        }

        public void ShowLocalPrezis()
        {
            ShowFilter(this.localPrezisFilter);
        }

        public void ShowSyncedPrezis()
        {
            ShowFilter(this.syncedPrezisFilter);
        }

        public void ShowFilter(ILorvinoFilterViewModel filter)
        {
            // Null, non-selectable and already current filters are ignored, so no event fires for
            // them; "current" means the same instance, not an equal one.
            if (filter == null || !filter.IsSelectable || ReferenceEquals(filter, this.currentFilter))
            {
                return;
            }

            this.currentFilter = filter;
            // The field is set before the event, so subscribers that read CurrentFilter see the
            // new filter.
            this.currentFilterChanged.OnNext(filter);
        }
    }
}
