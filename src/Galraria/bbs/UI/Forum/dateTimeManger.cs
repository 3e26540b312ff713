/*
 * Provides one static helper that gives the gap between two DateTime values in a chosen unit,
 * truncated toward zero.
 */
using System;

namespace Galraria.bbs.UI.Forum
{
    /// <summary>
    /// 日期时间管理器类
    /// </summary>
    public sealed class DateTimeManger
    {
        /// <summary>
        /// The private constructor means the class is used only through its static method.
        /// </summary>
        private DateTimeManger() { }

        /// <summary>
        /// 计算两个日期相差的天数、月份数或年份数。
        /// 若与包含两个日期值的两个变量一起使用，则得到datetime2-datetime1的值。
        /// </summary>
        /// <param name="Interval">记算方式</param>
        /// <param name="StartDate">开始日期</param>
        /// <param name="EndDate">结束日期</param>
        public static long DateDiff(DateInterval Interval, DateTime StartDate, DateTime EndDate)
        {
            long lngDateDiffValue = 0;
            // End minus start, so the result is negative when EndDate is earlier than StartDate.
            System.TimeSpan ts = new System.TimeSpan(EndDate.Ticks - StartDate.Ticks);

            switch (Interval)
            {
                case DateInterval.Second:

                    // The cast drops the fraction: 90.9 seconds gives 90.
                    lngDateDiffValue = (long)ts.TotalSeconds;

                    break;

                case DateInterval.Minute:

                    lngDateDiffValue = (long)ts.TotalMinutes;

                    break;

                case DateInterval.Hour:

                    lngDateDiffValue = (long)ts.TotalHours;

                    break;

                case DateInterval.Day:

                    lngDateDiffValue = (long)ts.Days;

                    break;

                case DateInterval.Week:

                    lngDateDiffValue = (long)ts.Days / 7;

                    break;

                // Months, quarters and years use fixed lengths of 30, 90 and 365 days, not
                // calendar units. For example, 100 days gives 3 months, 1 quarter and 0 years.
                case DateInterval.Month:

                    lngDateDiffValue = (long)ts.Days / 30;

                    break;

                case DateInterval.Quarter:

                    lngDateDiffValue = (long)ts.Days / 30 / 3;

                    break;

                case DateInterval.Year:

                    lngDateDiffValue = (long)ts.Days / 365;

                    break;
            }

            // An Interval value that matches no case returns 0.
            return (lngDateDiffValue);
        }
    }
}
