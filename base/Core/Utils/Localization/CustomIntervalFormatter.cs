using System;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Localization
{
    /// <summary>
    /// Under a minute is "just now", then minutes, hours, yesterday and days up to a week; older
    /// moments are shown as their date in the user interface's culture.
    /// </summary>
    public class CustomIntervalFormatter : ICustomIntervalFormatter
    {
        private const int DaysShownAsInterval = 7;

        private readonly I18n i18n;
        private readonly ILocalizationManager localizationManager;

        public CustomIntervalFormatter(I18n i18n, ILocalizationManager localizationManager)
        {
            this.i18n = i18n;
            this.localizationManager = localizationManager;
        }

        public string GetCustomTranslatedIntervalText(DateTime utcTime)
        {
            return GetIntervalText(utcTime, DateTime.UtcNow);
        }

        /// <summary>
        /// A moment after now (a clock set wrong) counts as just now.
        /// </summary>
        protected string GetIntervalText(DateTime utcTime, DateTime utcNow)
        {
            var interval = utcNow - utcTime;
            if (interval < TimeSpan.FromMinutes(1))
            {
                return this.i18n.IntervalJustNow;
            }

            if (interval < TimeSpan.FromHours(1))
            {
                return this.i18n.IntervalMinutesAgo((int)interval.TotalMinutes);
            }

            if (interval < TimeSpan.FromDays(1))
            {
                return this.i18n.IntervalHoursAgo((int)interval.TotalHours);
            }

            if (interval < TimeSpan.FromDays(2))
            {
                return this.i18n.IntervalYesterday;
            }

            if (interval < TimeSpan.FromDays(DaysShownAsInterval))
            {
                return this.i18n.IntervalDaysAgo((int)interval.TotalDays);
            }

            return utcTime.ToLocalTime().ToString("d", this.localizationManager.CurrentUICulture);
        }
    }
}
