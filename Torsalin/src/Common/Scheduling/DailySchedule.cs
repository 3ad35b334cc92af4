using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

using Torsalin.Exceptions;

namespace Torsalin.Common.Scheduling
{
	/// <summary>
	/// Расписание, которое срабатывает по дням
	/// </summary>
	[DataContract]
	public class DailySchedule : ScheduleBase, ICloneable
	{
		/// <summary>
		/// Строковый идентификатор типа задачи
		/// </summary>
		public const string TypeString = "Daily";

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="DailySchedule"/>
		/// </summary>
		public DailySchedule()
			: base(null, null, null, null, 0, true)
		{
		}
		
		/// <summary>
		/// Инициализирует экземпляр класса <see cref="DailySchedule"/>
		/// </summary>
		public DailySchedule(uint interaval)
			: base(null, null, null, null, interaval, true)
		{
		}

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="DailySchedule"/>
		/// </summary>
		/// <param name="startDate">Дата начала действия расписание</param>>
		/// <param name="endDate">Дата прекращения действия расписания</param>>
		/// <param name="startTime">Начало времени запуска задачи в течение дня</param>>
		/// <param name="endTime">Завершение времени запуска задачи в течение дня</param>>
		/// <param name="interaval">Интервал запуска задачи</param>>
		/// <param name="active">Расписание активно?</param>>
		public DailySchedule(DateTime? startDate, DateTime? endDate, TimeSpan? startTime, TimeSpan? endTime, uint interaval, bool active)
			: base(startDate, endDate, startTime, endTime, interaval, active)
		{
		}

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="DailySchedule"/>
		/// </summary>
		/// <param name="schedule">Копируемый объект</param>
		public DailySchedule(DailySchedule schedule)
			: base(schedule)
		{
		}

		/// <summary>
		/// Создает и возвращает копию текущего экземпляра
		/// </summary>
		/// <returns>Копия текущего экземпляра</returns>
		public override object Clone()
		{
			return new DailySchedule(this);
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
			// A check time before the start date is raised to the start date.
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
			if (this.StartTime != null && dt != null && dt.Value.TimeOfDay > this.StartTime && Interval == 0)
			{
				dt = dt.Value.Date.AddDays(1);
			}
			// Обработка случая, когда время окончания запускается в другие сутки (а не начала)
			if (this.EndTime == null && dt != null && dt.Value.AddTicks(interval.Ticks).Date > dt.Value.Date)
			{
				dt = dt.Value.Date.AddDays(1);
			}
			// The end limit is checked after all the day shifts, so a shifted date past the end
			// returns null.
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
			StringBuilder result = new StringBuilder();
			result.Append("{").Append(TypeString);
			result.Append(base.ToString());
			result.Append("}");
			return result.ToString();
		}

		/// <summary>
		/// Разбирает строку параметров
		/// </summary>
		/// <param name="parameters">Список параметров</param>
		public override void Parse(List<string> parameters)
		{
			// A daily schedule has no parameters of its own, so parsing is left entirely to the
			// base class.
			base.Parse(parameters);
		}
	}
}
