/*
 * Builds a conflict dialog view model for a presentation and checks that closing it without a
 * choice, as deactivation with close set to true, leaves Cancel as the selected strategy.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Localization;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.ViewModels.Dialogs;
using Xunit;

namespace Lorvino.Desktop.Tests.Conflict
{
    public class ConflictResolutionViewModelTests
    {
        [Fact]
        public async Task KeyboardCloseOfTheWindowCancels()
        {
            var dialog = CreateDialog();
            // Activation alone sets no result, so the null check shows the Cancel comes from
            // deactivation.
            await ((IActivate)dialog).ActivateAsync();
            Assert.Null(dialog.Result);

            await ((IDeactivate)dialog).DeactivateAsync(true);

            Assert.Equal(CoreConflictResolutionStrategy.Cancel, dialog.Result.SelectedStrategy);
        }

        private static CoreConflictResolutionViewModel CreateDialog()
        {
            var i18n = new I18n();
            // Only the current UI culture is answered, as the invariant culture, for the interval
            // formatter to use.
            var localization = StoreFake.Of<ILocalizationManager>(fake => fake.Returns("get_CurrentUICulture", CultureInfo.InvariantCulture));
            var lorvinoDescriptor = new LorvinoDescriptor { Lid = Lid.Create("budget"), Title = "Budget", LastModifiedAt = DateTime.UtcNow };
            return new CoreConflictResolutionViewModel(new LocalizableViewModelHelper(), i18n, new CustomIntervalFormatter(i18n, localization), lorvinoDescriptor, false);
        }
    }
}
