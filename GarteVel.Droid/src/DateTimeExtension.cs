using System;

namespace GarteVel.Droid
{
    /// <summary>
    /// Date helpers the screens call as extension methods.
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// The last day of the date's month, keeping the time of day.
        /// </summary>
        public static DateTime ToLastDayOfMonth(this DateTime date)
        {
            return date.AddDays(DateTime.DaysInMonth(date.Year, date.Month) - date.Day);
        }
    }
}
