/*
 * Formats a date in the Persian calendar as year-month-day_hour-minute, using the current time
 * when given null.
 */
using System;
using System.Windows;
using JallaTia.WpfClasses.GartevelMessageBox;

namespace JallaTia.WpfClasses.Services
{
    /// <summary>
    /// کلاس سال شمسی
    /// </summary>
    public class PersianDate
    {
        /// <summary>
        /// تبدیل سال میلادی به سال شمسی
        /// </summary>
        /// <param name="NewDate">سال های فعلی</param>
        /// <returns>سال شمسی</returns>
        public string ChangeToPersianDate(DateTime? NewDate)
        {
            try
            {
                var pc = new System.Globalization.PersianCalendar();

                // Parts are not zero-padded, so month 1, day 5 at 9:07 yields a string ending in
                // -1-5_9-7.
                return pc.GetYear(NewDate ?? DateTime.Now) + "-" + pc.GetMonth(NewDate ?? DateTime.Now) + "-" +
                       pc.GetDayOfMonth(NewDate ?? DateTime.Now) + "_" + pc.GetHour(NewDate ?? DateTime.Now) + "-" +
                       pc.GetMinute(NewDate ?? DateTime.Now);
            }
            catch (Exception exception)
            {
                ClassExceptions.exception(exception);
                GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
            }
            // On failure, the current Gregorian time is returned as zero-padded yyyy-MM-dd_HH-mm:
            // the same layout, but a different calendar.
            return DateTime.Now.ToString("yyyy-MM-dd_HH-mm");
        }
    }
}
