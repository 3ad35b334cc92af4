using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

using Torsalin.Exceptions;

namespace Torsalin.Common.Scheduling
{
	/// <summary>
	/// Расписание, которое срабатывает по дням недели
	/// </summary>
	[DataContract]
	public class WeeklySchedule : ScheduleBase, ICloneable
	{
		/// <summary>
		/// Строковый идентификатор типа задачи
		/// </summary>
		public const string TypeString = "Weekly";

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="WeeklySchedule"/>
		/// </summary>
		public WeeklySchedule()
			: base(null, null, null, null, 0, true)
		{
		}
		
		/// <summary>
		/// Инициализирует экземпляр класса <see cref="WeeklySchedule"/>
		/// </summary>
		public WeeklySchedule(uint interaval)
			: base(null, null, null, null, interaval, true)
		{
		}

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="WeeklySchedule"/>
		/// </summary>
		/// <param name="startDate">Дата начала действия расписание</param>>
		/// <param name="endDate">Дата прекращения действия расписания</param>>
		/// <param name="startTime">Начало времени запуска задачи в течение дня</param>>
		/// <param name="endTime">Завершение времени запуска задачи в течение дня</param>>
		/// <param name="interaval">Интервал запуска задачи</param>>
		/// <param name="active">Расписание активно?</param>>
		public WeeklySchedule(DateTime? startDate, DateTime? endDate, TimeSpan? startTime, TimeSpan? endTime, uint interaval, bool active)
			: base(startDate, endDate, startTime, endTime, interaval, active)
		{
		}

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="WeeklySchedule"/>
		/// </summary>
		/// <param name="schedule">Копируемый объект</param>
		public WeeklySchedule(WeeklySchedule schedule)
			: base(schedule)
		{
			// Copies the days table so edits to the clone's selected weekdays do not change the
			// source schedule.
			days = (Hashtable)schedule.days.Clone();
		}

		/// <summary>
		/// Создает и возвращает копию текущего экземпляра
		/// </summary>
		/// <returns>Копия текущего экземпляра</returns>
		public override object Clone()
		{
			return new WeeklySchedule(this);
		}

		/// <summary>
		/// Получает следующее время запуска задачи после <paramref name="checkDate"/>
		/// </summary>
		/// <param name="checkDate">Дата и время проверки</param>
		/// <returns>Следующее время запуска задачи, если следующий запуск задачи есть; в противном случае - <c>null</c></returns>
		protected override DateTime? GetNextDate(DateTime checkDate)
		{
			// Проверяем границу диапазона запусков
			DateTime? dt = checkDate;
			if (StartDate != null && dt < StartDate)
			{
				dt = StartDate.Value;
			}
			// Время окончания работ задачи - если указано и указано время запуска, но прошло
			if (this.EndTime != null && dt != null && dt.Value.TimeOfDay > this.EndTime)
			{
				dt = dt.Value.Date.AddDays(1);
			}
			// Время запуска задачи - если указано и указано время запуска, но прошло
			if (this.StartTime != null && this.EndTime == null && dt != null && dt.Value.TimeOfDay > this.StartTime)
			{
				dt = dt.Value.Date.AddDays(1);
			}
			// Обработка случая, когда время окончания запускается в другие сутки (а не начала)
			if (this.EndTime == null && dt != null && dt.Value.AddTicks(this.interval.Ticks).Date > dt.Value.Date)
			{
				dt = dt.Value.Date.AddDays(1);
			}
			if (days.Count > 0)
			{
				// Steps forward one day at a time to the first selected weekday, resetting to
				// midnight. The loop stops after a full week when no key matches a DayOfWeek,
				// and then there is no next run.
				int steps = 0;
				while (!Days.Contains(dt.Value.Date.DayOfWeek))
				{
					if (++steps > 6)
						return null;
					dt = dt.Value.Date.AddDays(1);
				}
			}
			
			// The end-date check runs last, so a date that the weekday loop pushed forward is
			// still rejected when it lies past the schedule end.
			if (dt != null && IsAfterEndDateTime(dt.Value))
			{
				return null;
			}

			return dt;
		}

		/// <summary>
		/// Возвращает строковое представление текущего объекта
		/// </summary>
		/// <returns>Строковое представление поля</returns>
		public override string ToString()
		{
			// мы исключаем из строки наименования полей, которые хранят расписаниии, т.к. они хранятся в виде структурного свойства алерта
			// в общем алгоритме мы храним только конкретные значения полей
			StringBuilder daysStr = new StringBuilder();
			// Day numbers are written in Hashtable key order, which is not sorted.
			foreach (DayOfWeek day in days.Keys)
				daysStr.Append(string.Format(",{0}", (int)day));
			StringBuilder result = new StringBuilder();
			result.Append("{").Append(TypeString);
			if (daysStr.Length > 0)
				result.Append(string.Format("; days='{0}'", daysStr.ToString(1, daysStr.Length - 1)));
			else result.Append("; Days=''");
			result.Append(base.ToString());
			result.Append("}");
			return result.ToString();
		}

		/// <summary>
		/// Представляет расписание в формате cron-таблицы
		/// </summary>
		/// <returns>cron-представление</returns>
		public override List<string> ToCronSchedule()
		{
			List<string> schedules = base.ToCronSchedule();
			// No days or all seven days mean every weekday, so the base cron lines are returned
			// unchanged.
			if (days.Count == 0 || days.Count > 6)
				return schedules;

			List<string> newSchedules = new List<string>();
			foreach (string schedule in schedules)
			{
				// Swaps the last "*" field, the day-of-week field, for a sorted list of day
				// numbers. For Monday and Friday that gives "1,5".
				int index = schedule.LastIndexOf("*", StringComparison.Ordinal);
				string newSchedule = schedule.Remove(index, 1);
				newSchedule += String.Join(",", days.Values.Cast<int>().OrderBy(x => x));
				newSchedules.Add(newSchedule);
			}
			return newSchedules;
		}

		/// <summary>
		/// Разбирает строку параметров
		/// </summary>
		/// <param name="parameters">Список параметров</param>
		public override void Parse(List<string> parameters)
		{
			base.Parse(parameters);
			foreach (string line in parameters)
			{
				try
				{
					int index = line.IndexOf('=');
					string paramName = line.Substring(0, index);
					string value = line.Substring(index + 1);

					paramName = paramName.Trim(new char[] { ' ', '\'' });
					value = value.Trim(new char[] { ' ', '\'' });
					// A "null" value leaves that parameter unset and keeps any days already
					// present.
					if ("null".Equals(value.ToLower()))
					{
						continue;
					}

					if (paramName.ToLower() == "days")
					{
						string[] vals = value.Split(',');
						foreach (string val in vals)
						{
							string day = val.Trim();
							if (!string.IsNullOrEmpty(day))
							{
								// Enum.Parse accepts both names and numbers, so both "1" and
								// "Monday" map to Monday. Keys and values are the same DayOfWeek,
								// so repeated days collapse into one entry.
								DayOfWeek dO = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), day);
								days[dO] = dO;
							}
						}
					}
				}
				catch (System.Threading.ThreadAbortException)
				{
					// Thread aborts are let through rather than turned into a parse error.
					throw;
				}
				catch (Exception)
				{
					// Any parse failure is rethrown with the whole offending line. A line with no
					// '=' fails in Substring and is reported this way.
					throw new TorsalinException(String.Format("Ошибка разбора параметра строки расписания '{0}'", line));
				}
			}
		}

		#region [Свойства] $CC000011$

		/// <summary>
		/// Получает или задает коллекцию дней недели
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public Hashtable Days { get { return days; } set { if (value != null) days = value; } }
		private Hashtable days = new Hashtable();

		#endregion
    }
}
