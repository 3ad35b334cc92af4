using System;
using System.Collections.Generic;

using Torsalin.Common.Threading;

namespace Torsalin.Common.Scheduling
{
	/// <summary>
	/// Объект, описывающий задачу, хранящуюся в <see cref="TaskScheduler"/>
	/// </summary>
	public class ScheduledTask
	{
		private IRunnable runnable;
		private IList<ISchedule> schedules;
		/// <summary>
		/// DateTime.MaxValue means no run time has been found yet.
		/// </summary>
		private DateTime? nextExecutionTime = DateTime.MaxValue;

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="ScheduledTask"/>
		/// </summary>
		/// <param name="runnable">Объект для запуска</param>
		/// <param name="schedules">Расписание запуска задачи</param>
		public ScheduledTask(IRunnable runnable, IList<ISchedule> schedules)
		{
			// Сохраняем задачу
			this.runnable = runnable;

			// Both a null and an empty list are rejected, since a task with no schedules would
			// never get a next run time.
			if ((schedules == null) || (schedules.Count == 0))
			{
				throw new ArgumentNullException("schedules");
			}
			// Сохраняем клоны расписаний, с которыми будем работать далее
			this.schedules = new List<ISchedule>(schedules.Count);
			for (int i = 0; i < schedules.Count; i++)
			{
				// Schedules are cloned, so later changes to the caller's objects do not affect
				// this task.
				this.schedules.Add((ISchedule)schedules[i].Clone());
			}
			// Обновляем информацию о следующем запуске задачи
			UpdateNextExecutionTime(DateTime.Now);
		}

		/// <summary>
		/// The copy shares the runnable but gets its own schedule clones and keeps the computed
		/// next time without recomputing it.
		/// </summary>
		internal ScheduledTask(ScheduledTask task)
		{
			runnable = task.runnable;
			nextExecutionTime = task.nextExecutionTime;
			schedules = new List<ISchedule>(task.schedules.Count);
			for (int i = 0; i < task.schedules.Count; i++)
			{
				schedules.Add((ISchedule)task.schedules[i].Clone());
			}
		}

		/// <summary>
		/// Обновляет информацию о следующем запуске задачи относительно <paramref name="checkTime"/>
		/// </summary>
		/// <param name="checkTime">Время проверки запуска задачи</param>
		public void UpdateNextExecutionTime(DateTime checkTime)
		{
			// Для начала сбрасываем текущее значение
			nextExecutionTime = DateTime.MaxValue;
			// Проходим по всем расписаниям
			for (int i = 0; i < schedules.Count; i++)
			{
				// The earliest non-null result from all schedules wins. A null never compares as
				// less, so if every schedule returns null the value stays DateTime.MaxValue rather
				// than null.
				DateTime? nextExecution = schedules[i].NextExecution(checkTime);

				if (nextExecution < nextExecutionTime)
				{
					nextExecutionTime = nextExecution;
				}
			}
		}

		/// <summary>
		/// Получает выполняемый объект
		/// </summary>
		public IRunnable Runnable
		{
			get { return runnable; }
		}

		/// <summary>
		/// Получает рассиписания выполнения задачи
		/// </summary>
		public IList<ISchedule> Schedules
		{
			get { return schedules; }
		}

		/// <summary>
		/// Получает время следующего запуска <see cref="ScheduledTask"/>
		/// </summary>
		public DateTime? NextExecutionTime
		{
			get { return nextExecutionTime; }
		}
	}
}
