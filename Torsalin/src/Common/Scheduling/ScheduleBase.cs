using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Torsalin.Common.Scheduling
{
    /// <summary>
    /// Базовый класс расписания задачи сервиса.
    /// </summary>
    [DataContract]
    public abstract class ScheduleBase : ISchedule, ICloneable
    {
        /// <summary>
        /// Возвращает или задает флаг активности расписания.
        /// </summary>
        [DataMember]
        private bool active = true;
        /// <summary>
        /// Возвращает или задает дату и время начала запуска расписания.
        /// </summary>
        [DataMember]
        protected DateTime? startDate;
        /// <summary>
        /// Возвращает или задает дату и время конца расписания.
        /// </summary>
        [DataMember]
        protected DateTime? endDate;
        /// <summary>
        /// Возвращает или задает время начала запуска расписания.
        /// </summary>
        [DataMember]
        protected TimeSpan? startTime;
        /// <summary>
        /// Возвращает или задает время конца запуска расписания.
        /// </summary>
        [DataMember]
        protected TimeSpan? endTime;
        /// <summary>
        /// Возвращает или задает период повторения запуска.
        /// </summary>
        private uint intervalSec;
        /// <summary>
        /// Интервал времени между итерациями задачи.
        /// </summary>
        protected TimeSpan interval = new TimeSpan(0, 0, 0);

        /// <summary>
        /// Конструктор по умолчанию. Создает новый экземпляр расписания со значением
        /// полей объекта по умолчанию – для типов-значений и со значением null – для полей с типом объекта (например, string).
        /// </summary>
        public ScheduleBase()
        {}

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="startDate">Дата начала запуска приложения.</param>
        /// <param name="endDate">Дата окончания запуска приложения.</param>
        /// <param name="startTime">Время начала запуска приложения.</param>
        /// <param name="endTime">Время окончания запуска приложения.</param>
        /// <param name="interaval">Период повторения запуска.</param>
        /// <param name="active">Флаг активности расписания.</param>
        public ScheduleBase(DateTime? startDate, DateTime? endDate, TimeSpan? startTime, TimeSpan? endTime, uint interaval, bool active)
        {
            // Only the date part is kept here, while the StartDate and EndDate setters and Parse
            // store the value as given.
            this.startDate = startDate.HasValue ? (DateTime?) startDate.Value.Date : null;
            this.endDate = endDate.HasValue ? (DateTime?) endDate.Value.Date : null;
            this.startTime = startTime;
            this.endTime = endTime;
            this.Interval = interaval;
            this.active = active;
        }

        /// <summary>
        /// Конструктор копирования.
        /// </summary>
        /// <param name="schedule">Расписание источника данных.</param>
        public ScheduleBase(ScheduleBase schedule)
        {
            startDate = schedule.startDate;
            endDate = schedule.endDate;
            startTime = schedule.startTime;
            endTime = schedule.endTime;
            // Going through Interval rather than the field also rebuilds the TimeSpan.
            this.Interval = schedule.Interval;
            active = schedule.active;
        }

        /// <summary>
        /// Создает клон данного объекта.
        /// </summary>
        /// <returns>Клон объекта.</returns>
        public abstract object Clone();
	
        /// <summary>
        /// Находит ближайшую дату запуска приложения в расписании, начиная с заданного времени.
        /// Если дата запуска не найдена возвращает null.
        /// </summary>
        /// <param name="checkTime">Дата и время, с которых необходимо искать.</param>
        /// <returns>Ближайшая дата запуска приложения в расписании.</returns>
        public virtual DateTime? NextExecution(DateTime checkTime)
        {
            DateTime? dateTime;
            // The end bound is checked first. Then the subclass picks a day, and GetNextTime
            // places the run inside that day's time window.
            if (this.IsAfterEndDateTime(checkTime)) return null;
            dateTime = this.GetNextDate(checkTime);
            return dateTime != null ? this.GetNextTime(dateTime.Value) : null;
        }

        /// <summary>
        /// Находит ближайшую дату запуска приложения в расписании, начиная с заданного времени.
        /// Если дата запуска не найдена возвращает null.
        /// </summary>
        /// <param name="checkDate">Дата и время, с которых необходимо искать.</param>
        /// <returns>Ближайшая дата запуска приложения в расписании.</returns>
        protected abstract DateTime? GetNextDate(DateTime checkDate);

        /// <summary>
        /// Возвращает или задает флаг активности расписания.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// Возвращает или задает дату и время начала запуска расписания.
        /// </summary>
        public DateTime? StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        /// <summary>
        /// Возвращает или задает дату и время конца расписания.
        /// </summary>
        public DateTime? EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        /// <summary>
        /// Возвращает или задает время начала запуска расписания.
        /// </summary>
        public TimeSpan? StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        /// <summary>
        /// Возвращает или задает время конца запуска расписания.
        /// </summary>
        public TimeSpan? EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        /// <summary>
        /// Возвращает или задает по умолчанию период повторения запуска.
        /// </summary>
        [DataMember]
        public uint Interval
        {
            get { return intervalSec; }
            set
            {
                intervalSec = value;
                // One second is 10,000,000 ticks, so 90 s becomes 900,000,000 ticks. Even
                // UInt32.MaxValue seconds stays far below the Int64 limit. The TimeSpan field is
                // not a data member, so it is kept in step by this setter, which deserialization
                // also goes through because the property carries DataMember.
                interval = new TimeSpan(intervalSec * 10000L * 1000L);
            }
        }

        /// <summary>
        /// Возвращает строку, содержащую описание параметров расписания.
        /// </summary>
        /// <returns>Строка с параметрами расписания.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();            
            // Each part starts with "; " and appears only when it differs from the default:
            // Interval only above zero, Active only when false. The names match those Parse
            // accepts.
            if (this.Interval > 0)
                sb.Append(string.Format("; Interval='{0}'", this.Interval));
            if (startDate.HasValue)
                sb.Append(string.Format("; StartDate='{0}'", startDate.Value.ToString("yyyy.MM.dd")));
            if (endDate.HasValue)
                sb.Append(string.Format("; EndDate='{0}'", endDate.Value.ToString("yyyy.MM.dd")));
            if (startTime.HasValue)
                sb.Append(string.Format("; StartTime='{0}'", startTime.Value.ToString()));
            if (endTime.HasValue)
                sb.Append(string.Format("; EndTime='{0}'", endTime.Value.ToString()));
            if (!active)
                sb.Append(string.Format("; Active='{0}'", active));
            return sb.ToString();
        }

        /// <summary>
        /// Разбирает текущее расписание на массив строк.
        /// </summary>
        /// <param name="parameters">Массив строк, содержащий параметры.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public virtual void Parse(List<string> parameters)
        {
            foreach (string parameter in parameters)
            {
                try
                {                    
                    // разбираем первый параметр - имя переменной, потом - его значение
                    int it = parameter.IndexOf('=');
                    // Text before the first '=' is the name and the rest is the value, so a value
                    // may itself contain '='. A parameter without '=' makes Substring throw and is
                    // reported as a parse error.
                    string paramName = parameter.Substring(0, it);
                    string value = parameter.Substring(it + 1);
                    // убираем лишние пробелы и кавычки в параметрах
                    paramName = paramName.Trim(new char[] { ' ', '\'' });
                    value = value.Trim(new char[] { ' ', '\'' });

                    // A value of "null", in any letter case, leaves the current setting untouched.
                    // Names not listed below are ignored as well.
                    if ("null".Equals(value.ToLower()))
                        continue;

                    switch (paramName.ToLower())
                    {
                        case "interval":
                            {
                                uint intValue = UInt32.Parse(value);
                                this.Interval = intValue;
                            }
                            break;
                        case "startdate":
                            {
                                DateTime dtValue = DateTime.Parse(value);
                                this.StartDate = dtValue;
                            }
                            break;
                        case "enddate":
                            {
                                DateTime dtValue = DateTime.Parse(value);
                                this.EndDate = dtValue;
                            }
                            break;
                        case "starttime":
                            {
                                TimeSpan tsValue = TimeSpan.Parse(value);
                                this.StartTime = tsValue;
                            }
                            break;
                        case "endtime":
                            {
                                TimeSpan tsValue = TimeSpan.Parse(value);
                                this.EndTime = tsValue;
                            }
                            break;
                        case "active":
                            {
                                bool bValue = Boolean.Parse(value);
                                this.Active = bValue;
                            }
                            break;
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // Rethrown as is so that a thread abort is not turned into a parse error.
                    throw;
                }
                catch (Exception)
                {
                    // Any failure becomes a plain Exception naming the raw parameter. Parameters
                    // handled before it stay applied.
                    throw new Exception(String.Format("Ошибка разбора параметра строки расписания '{0}'", parameter));
                }
            }
        }

        /// <summary>
        /// Метод проверяет, не наступило ли окончательное время работы приложения.
        /// </summary>
        /// <param name="checkTime">Дата и время для проверки.</param>
        /// <returns>Дата и время для проверки равна или больше окончания запуска.</returns>
        protected bool IsAfterEndDateTime(DateTime checkTime)
        {
            // True only when an end date is set and checkTime is past that day, or is on that day
            // at or after EndTime. Without EndTime the whole end day still counts as inside the
            // schedule.
            if ((this.EndDate != null && checkTime.Date > this.EndDate.Value) ||
                ((this.EndDate != null && this.EndTime != null) && (checkTime.Date > this.EndDate.Value)) ||
                (this.EndDate != null && this.EndTime != null && checkTime.Date == this.EndDate.Value.Date && checkTime.TimeOfDay >= this.EndTime.Value))
                return true;
            return false;
        }

        /// <summary>
        /// Находит ближайшее время запуска приложения в расписании, начиная с заданного времени.
        /// Если дата запуска не найдена возвращает null.
        /// </summary>
        /// <param name="checkTime">Дата и время, с которых необходимо искать.</param>
        /// <returns>Ближайшая дата и время запуска приложения в расписании.</returns>
        protected virtual DateTime? GetNextTime(DateTime checkTime)
        {
            DateTime? nextTime = null;

            if (this.StartTime == null)
                nextTime = checkTime.Date;
            else
                nextTime = checkTime.Date + this.StartTime.Value;
            // Without EndTime the window closes at the last tick of the checked day.
            DateTime endTime = (this.EndTime != null) ? checkTime.Date + this.EndTime.Value : checkTime.Date.AddDays(1).AddTicks(-1);
            // Stepping happens only when the window start is already behind checkTime. A check
            // time lying exactly on a slot moves on to the next slot, while one equal to the
            // window start returns the start itself.
            if (this.interval.Ticks != 0 && endTime > nextTime.Value && nextTime.Value < checkTime)
            {                
                // Counts the whole intervals since the window start, capped by the number that fit
                // before the window end. One more interval lands on the first slot after
                // checkTime. With StartTime 08:00, EndTime 18:00, an interval of 3600 s and
                // checkTime 10:30, the count is min(10, 2) = 2, so the result is 08:00 + 3 h =
                // 11:00.
                long count = Math.Min(Math.Abs((endTime.Ticks - nextTime.Value.Ticks) / interval.Ticks),
                                      Math.Abs((checkTime.Ticks - nextTime.Value.Ticks) / interval.Ticks));
                if (count >= 0)
                    nextTime = nextTime.Value.AddTicks(this.interval.Ticks * (count + 1));
            }
            // Null when the slot falls past the window end, or when the interval is zero and the
            // start time is already behind checkTime.
            return (nextTime.Value <= endTime && nextTime.Value >= checkTime) ? nextTime : null;
        }

        /// <summary>
        /// Возвращает расписание Cron.
        /// </summary>
        /// <returns>Строка, содержащая расписание для Cron.</returns>
        public virtual List<string> ToCronSchedule()
        {
            // Days of week are always passed as null here, so that cron field is always "*".
            return GetCronShedulerString(this.StartDate, this.EndDate, this.StartTime, this.EndTime, null, this.Interval);
        }

        /// <summary>
        /// Возвращает расписание в формате Cron.
        /// </summary>
        private List<string> GetCronShedulerString(DateTime? dtStart, DateTime? dtStop, TimeSpan? tmStart, TimeSpan? tmStop, List<DayOfWeek> days, uint interval)
        {            
            // различаем по периоду запуска 
            IEnumerable<int> enumeratorDay = new List<int>();
            IEnumerable<int> enumeratorMonth = new List<int>();
            if (dtStart != null && dtStop == null)
            {
                enumeratorDay = enumeratorDay.Concat(new List<int>() { dtStart.Value.Day });
                enumeratorMonth = enumeratorMonth.Concat(new List<int>() { dtStart.Value.Month });
            }
            else if (dtStart == null && dtStop != null)
            {
                enumeratorDay = enumeratorDay.Concat(new List<int>() { dtStop.Value.Day });
                enumeratorMonth = enumeratorMonth.Concat(new List<int>() { dtStop.Value.Month });
            }
            else if (dtStart != null)
            {
                // Day numbers run from the start day across every day of the span, following the
                // real calendar. Starting on the 30th of a 31-day month with a stop four days later
                // gives 30,31,1,2,3.
                enumeratorDay = enumeratorDay.Concat(Enumerable.Range(0, (dtStop.Value - dtStart.Value).Days + 1).ToList().Select(x => { return dtStart.Value.AddDays(x).Day; }));
                // Months above 12 wrap. Mid-November to late February is 3 calendar months apart,
                // giving 11,12,1,2.
                enumeratorMonth = enumeratorMonth.Concat(Enumerable.Range(dtStart.Value.Month, (dtStop.Value.Year - dtStart.Value.Year) * 12 + dtStop.Value.Month - dtStart.Value.Month + 1).ToList().Select(x => { return (x <= 12) ? x : (x % 12); }));
            }
            // если нет расписания по дням недели, то все дни включены
            string weekDaysCronStr = (days != null && days.Any<DayOfWeek>()) ? String.Join(",", days.Cast<int>()) : "*";           
            // формируем две строки запуска по cron
            string[] strTimes = new string[2];
            // Fields are minute, hour, day of month, month and day of week. Seconds of the times
            // are dropped, and a missing time gives "*" for both minute and hour. This first line
            // uses the day and month lists only when a start date is set, and 31 or more days or
            // 12 or more months collapse to "*".
            strTimes[0] = string.Format("{0} {1} {2} {3} {4}", (tmStart != null) ? tmStart.Value.Minutes.ToString(CultureInfo.InvariantCulture) : "*",
                                                               (tmStart != null) ? tmStart.Value.Hours.ToString(CultureInfo.InvariantCulture) : "*",
                                                               (dtStart != null && enumeratorDay.Count() < 31) ? String.Join(",", enumeratorDay) : "*",
                                                               (dtStart != null && enumeratorMonth.Count() < 12) ? String.Join(",", enumeratorMonth) : "*",
                                                               weekDaysCronStr
                                       );
            // The stop line shares the same day and month lists, but uses them only when a stop
            // date is set.
            strTimes[1] = string.Format("{0} {1} {2} {3} {4}", (tmStop != null) ? tmStop.Value.Minutes.ToString(CultureInfo.InvariantCulture) : "*",
                                                               (tmStop != null) ? tmStop.Value.Hours.ToString(CultureInfo.InvariantCulture) : "*",
                                                               (dtStop != null && enumeratorDay.Count() < 31) ? String.Join(",", enumeratorDay) : "*",
                                                               (dtStop != null && enumeratorMonth.Count() < 12) ? String.Join(",", enumeratorMonth) : "*",
                                                               weekDaysCronStr
                                       );
            return new List<string>() { strTimes[0], strTimes[1] }; 
        }

        public int GetMonthsBetween(DateTime from, DateTime to)
        {
            // The order of the arguments does not change the result.
            if (from > to) return GetMonthsBetween(to, from);

            // compute the difference between the dates in months            
            int monthDiff = Math.Abs(to.Year * 12 + (to.Month - 1) - (from.Year * 12 + (from.Month - 1)));

            // based on the 'day' value of the dates, 
            // adjust the month difference accordingly            
            if (from.AddMonths(monthDiff) > to || to.Day < from.Day)
            {
                // Adding the raw difference overshoots when the later day falls short. From the
                // 31st of January to the 1st of March the raw difference is 2, but the 31st plus 2
                // months is past the 1st of March, so 1 is returned.
                return monthDiff - 1;
            }
            else
            {                
                return monthDiff;
            }
        }

    }
}
