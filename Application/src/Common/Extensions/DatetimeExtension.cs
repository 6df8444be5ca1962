using System;

namespace Briravan.ELedger.Desktop.Application.Common.Extensions
{
    /// <summary>
    /// Date formatting and boundary helpers; formats use the current culture except where a culture
    /// is passed in.
    /// </summary>
    public static class DatetimeExtension
    {
        /// <summary>
        /// Tarihi formatında bekliyorsanız varsayılan alanlar seperator'e göre set edilmiş olur.
        /// </summary>
        public static string ConvertToDayMonthYear(this DateTime date, string seperator = ".")
        {
            // With the default separator, 5 March 2024 gives "05.03.2024".
            return date.ToString($"dd'{seperator}'MM'{seperator}'yyyy");
        }

        /// <summary>
        /// yyyy-MM-dd yada yyyy/MM/dd gibi string çıktı almak istersek
        /// </summary>
        public static string ConvertToYearMonthDay(this DateTime date, string seperator = "-")
        {
            // With the default separator, 5 March 2024 gives "2024-03-05"; this is the form
            // written into the ledger document.
            return date.ToString($"yyyy'{seperator}'MM'{seperator}'dd");
        }

        /// <summary>
        /// yyyy-MM-dd yada yyyy/MM/dd gibi string çıktı almak istersek
        /// </summary>
        public static string ConvertToYearMonthDay(this DateTimeOffset date, string seperator = "-")
        {
            return date.ToString($"yyyy'{seperator}'MM'{seperator}'dd");
        }

        public static string ConvertToYearMonthDayLong(this DateTime date, string seperator = "-")
        {
            // Only the date part takes the separator; the "T" and the time part are fixed, giving
            // "2024-03-05T14:07:09".
            return date.ToString($"yyyy'{seperator}'MM'{seperator}'ddTHH:mm:ss");
        }

        /// <summary>
        /// dd.MM.yyyy HH:mm:ss yada dd/MM/yyyy HH:mm:ss gibi string çıktı almak istersek
        /// </summary>
        public static string ConvertToDayMonthYearHourMinuteSecond(this DateTime date, string seperator = ".")
        {
            // Uses the 24-hour clock, so 2 PM shows as 14.
            return date.ToString($"dd'{seperator}'MM'{seperator}'yyyy HH:mm:ss");
        }

        public static string ConvertToHourMinuteSecond(this DateTime date)
        {
            return date.ToString($"HH:mm:ss");
        }

        /// <summary>
        /// Tarihin saatini günün son saniyesine (23:59:59) ayarlar
        /// </summary>
        public static DateTime LastHour(this DateTime date)
        {
            // Sets the time to 23:59:59 with zero milliseconds, so times later in that last second
            // fall after it. Kind becomes Unspecified.
            return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
        }

        public static DateTime FirstHour(this DateTime date)
        {
            // Drops the time of day and resets Kind to Unspecified.
            return new DateTime(date.Year, date.Month, date.Day, 00, 00, 00);
        }

        /// <summary>
        /// Verilen datetime ayın son gününe tekabül eden tarihi verir.
        /// </summary>
        public static DateTime LastDayOfMont(this DateTime date)
        {
            // Stepping to the next month's first day and back one day handles every month length
            // and leap years: any date in February 2024 gives 29 February 2024.
            var firstDayOfNextMonth = date.FirstDayOfMont().AddMonths(1);
            var lastDayOfThisMonth = firstDayOfNextMonth.AddDays(-1);
            return lastDayOfThisMonth;
        }

        /// <summary>
        /// Verilen datetime ayın ilk gününe tekabül eden tarihi verir.
        /// </summary>
        public static DateTime FirstDayOfMont(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }
        public static DateTime FirstDayOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public static DateTime LastDayOfYear(this DateTime date)
        {
            // Returns the calendar year's last day at midnight.
            return new DateTime(date.Year, 12, 31);
        }
    }
}
