/*
 * Supplies named presets for report filters: single dates in ReportSetDate and date ranges in
 * ReportSetIntervalDate. Each struct stores only Name and Caption, and its Value getter switches
 * on Name and computes the result from the clock each time it is read. The static Rsds and Rsids
 * lists hold the known names with captions for display, and the lookup methods return entries from
 * them. Ranges are written as two yyyy-MM-dd dates joined by VCB.sSeparator and passed to
 * FilterElementBase.ParseString to yield a ParsedRelationString.
 */
namespace Common.Filter.FilterElements
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Класс, содержащий перечисление по возможным датам фильтра.
    /// </summary>
    public class DateEnums
    {
        /// <summary>
        /// Структура для выбора возможного интервала перечня дат.
        /// </summary>
        public struct ReportSetDate
        {
            /// <summary>
            /// Имя.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Заголовок.
            /// </summary>
            public string Caption { get; set; }

            /// <summary>
            /// Значение.
            /// </summary>
            public System.DateTime Value
            {
                get
                {
                    // The clock is read on every access, so the same struct gives a different
                    // result on a later day. A Name that matches no case, including the null Name
                    // of a default struct, returns the current date and time unchanged.
                    var dt = System.DateTime.Now;

                    switch (this.Name)
                    {
                        case "DateNow":
                            dt = dt;
                            break;
                        case "Yesterday":
                            dt = dt.AddDays(-1);
                            break;
                        // These two cases build dates at midnight, so the time of day is dropped,
                        // while DateNow and Yesterday keep the current time.
                        case "BeginningOfYear":
                            dt = new System.DateTime(dt.Year, 1, 1);
                            break;
                        case "EndOfYear":
                            dt = new System.DateTime(dt.Year, 12, 31);
                            break;
                    }
                    
                    return dt;
                }
            }
        }

        /// <summary>
        /// Структура для выбора возможного интервала дат.
        /// </summary>
        public struct ReportSetIntervalDate
        {
            /// <summary>
            /// Имя.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Заголовок.
            /// </summary>
            public string Caption { get; set; }

            /// <summary>
            /// Значение.
            /// </summary>
            public ParsedRelationString Value
            {
                get
                {
                    // If Name matches no case, this empty string reaches ParseString as is.
                    var parsedRel = string.Empty;
                    var dt = System.DateTime.Now;
                    switch (this.Name)
                    {
                        case "nItogToToday":
                            // Running total from 1 January of the current year through today.
                            // Every case formats with yyyy-MM-dd, so only the date part of each
                            // bound reaches the parser.
                            parsedRel = string.Format("{0}" + VCB.sSeparator + "{1}", new System.DateTime(dt.Year, 1, 1).ToString("yyyy-MM-dd"), dt.ToString("yyyy-MM-dd"));
                            break;
                        case "Today":
                            parsedRel = string.Format("{0}" + VCB.sSeparator + "{1}", dt.ToString("yyyy-MM-dd"), dt.ToString("yyyy-MM-dd"));
                            break;
                        case "Day":
                            parsedRel = string.Format("{0}" + VCB.sSeparator + "{1}", dt.ToString("yyyy-MM-dd"), dt.AddDays(1).ToString("yyyy-MM-dd"));
                            break;
                        case "Week":
                            // Week and Month look back from today rather than using calendar
                            // boundaries. AddMonths clamps the day, so from the 31st of March the
                            // Month range starts on the last day of February.
                            parsedRel = string.Format("{0}" + VCB.sSeparator + "{1}", dt.AddDays(-7).ToString("yyyy-MM-dd"), dt.ToString("yyyy-MM-dd"));
                            break;
                        case "Month":
                            parsedRel = string.Format("{0}" + VCB.sSeparator + "{1}", dt.AddMonths(-1).ToString("yyyy-MM-dd"), dt.ToString("yyyy-MM-dd"));
                            break;
                        case "CurrentWeek":
                            // The offset counts the days back to the culture's first weekday, and
                            // adding 7 keeps the left operand non-negative before %. With Monday
                            // first (1), Wednesday (3) gives (3-1+7)%7 = 2 and Sunday (0) gives 6,
                            // so both land on Monday. The range then spans that day plus 6.
                            var dtFirstDayOfWeek = dt.AddDays(
                          -(((int)dt.DayOfWeek - (int)System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
                            var dtBegin = dtFirstDayOfWeek.Date;
                              parsedRel = string.Format("{0}" + VCB.sSeparator + "{1}", dtBegin.ToString("yyyy-MM-dd"), dtBegin.AddDays(6).ToString("yyyy-MM-dd"));
                            break;
                        case "CurrentMonth":
                            // The last day of the month comes from the first of the next month
                            // minus one day, so in February of a leap year it is the 29th.
                            var dtFirstDayMonth = new System.DateTime(dt.Year, dt.Month, 1);
                            var dtBegMonth = dtFirstDayMonth.Date;
                            parsedRel = string.Format(
                                "{0}" + VCB.sSeparator + "{1}",
                                dtBegMonth.ToString("yyyy-MM-dd"),
                                dtBegMonth.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd"));
                            break;
                        case "CurrentYear":
                            // The same pattern gives the range from 1 January to 31 December of
                            // the current year.
                            var dtFirstDayYear = new System.DateTime(dt.Year, 1, 1);
                            var dtBegYear = dtFirstDayYear.Date;
                            parsedRel = string.Format(
                                "{0}" + VCB.sSeparator + "{1}",
                                dtBegYear.ToString("yyyy-MM-dd"),
                                dtBegYear.AddYears(1).AddDays(-1).ToString("yyyy-MM-dd"));
                            break;
                    }

                    return FilterElementBase.ParseString(parsedRel);
                }
            }
        }

        /// <summary>
        /// Возможные дейты.
        /// </summary>
        private static readonly List<ReportSetDate> Rsds = new List<ReportSetDate>
            {
                new ReportSetDate { Name = "DateNow", Caption = "Сегодня" },
                new ReportSetDate { Name = "Yesterday", Caption = "Вчера" },
                new ReportSetDate { Name = "BeginningOfYear", Caption = "Начало года" },
                new ReportSetDate { Name = "EndOfYear", Caption = "Конец года" }
            };

        /// <summary>
        /// Возможные интервальные дейты.
        /// </summary>
        private static readonly List<ReportSetIntervalDate> Rsids = new List<ReportSetIntervalDate>
            {
                new ReportSetIntervalDate { Name = "nItogToToday", Caption = "Нар.итог по сегодня" },
                new ReportSetIntervalDate { Name = "Today", Caption = "Сегодня" },
                new ReportSetIntervalDate { Name = "Day", Caption = "Сутки" },
                new ReportSetIntervalDate { Name = "Week", Caption = "Неделя" },
                new ReportSetIntervalDate { Name = "Month", Caption = "Месяц" },
                new ReportSetIntervalDate { Name = "CurrentWeek", Caption = "Текущая неделя" },
                new ReportSetIntervalDate { Name = "CurrentMonth", Caption = "Текущий месяц" },
                new ReportSetIntervalDate { Name = "CurrentYear", Caption = "Текущий год" }
            };

        /// <summary>
        /// Получение перечня возможных дат.
        /// </summary>
        /// <returns>Возвращает список доступных дат.</returns>
        public static List<ReportSetDate> GetPossibleDates()
        {
            // Returns the shared static list itself, so any change a caller makes to it is seen by
            // every later caller and by GetPossibleDateByName.
            return Rsds;
        }

        /// <summary>
        /// Получение даты по имени.
        /// </summary>
        /// <param name="name">Имя элемента.</param>
        /// <returns>Возвращает дату, если она опознана, иначе пустую.</returns>
        public static ReportSetDate GetPossibleDateByName(string name)
        {
            // string.Equals(string) compares ordinally and is case-sensitive. With no match, or a
            // null name, FirstOrDefault returns a default struct whose Name and Caption are null.
            return Rsds.FirstOrDefault(w => w.Name.Equals(name));
        }

        /// <summary>
        /// Получение перечня возможных интервалов времени.
        /// </summary>
        /// <returns>Возвращает список доступных интервалов времени.</returns>
        public static List<ReportSetIntervalDate> GetPossibleIntervalDates()
        {
            // Returns the shared static list itself, so any change a caller makes to it is seen by
            // every later caller and by GetPossibleIntervalDateByName.
            return Rsids;
        }

        /// <summary>
        /// Получение интервала по имени.
        /// </summary>
        /// <param name="name">Имя элемента.</param>
        /// <returns>Возвращает интервал, если он опознан, иначе пустой.</returns>
        public static ReportSetIntervalDate GetPossibleIntervalDateByName(string name)
        {
            // On no match the default struct comes back, and reading its Value sends an empty
            // string to ParseString.
            return Rsids.FirstOrDefault(w => w.Name.Equals(name));
        }
    }
}
