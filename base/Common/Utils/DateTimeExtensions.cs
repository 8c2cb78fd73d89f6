using System;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Times in the server's local time (Budapest), the way presentations' dates are kept, and as milliseconds since 1970.
    /// </summary>
    public static class DateTimeExtensions
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime NowBudapestLocalTime()
        {
            foreach (string id in new[] { "Europe/Budapest", "Central European Standard Time" })
            {
                try
                {
                    return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, id), DateTimeKind.Unspecified);
                }
                catch (TimeZoneNotFoundException)
                {
                }
                catch (InvalidTimeZoneException)
                {
                }
            }

            return DateTime.SpecifyKind(DateTime.UtcNow.AddHours(1), DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, as the package files keep times.
        /// </summary>
        public static double ToMillisecondsFrom1970(this DateTime dateTime)
        {
            var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
            return (utc.Ticks - Epoch.Ticks) / (double)TimeSpan.TicksPerMillisecond;
        }

        public static DateTime ToDateTimeFromMilliseconds(this double milliseconds)
        {
            return Epoch.AddTicks((long)Math.Round(milliseconds * TimeSpan.TicksPerMillisecond));
        }
    }
}
