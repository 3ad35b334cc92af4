using System;
using System.Collections.Generic;

using Torsalin.Common.Threading;

namespace Torsalin.Common.Scheduling
{
	/// <summary>
	/// Информация о запланированной задаче
	/// </summary>
	public struct ScheduledTaskInfo
	{
		private IRunnable runnable;
		private IList<ISchedule> schedules;
		private DateTime? nextExecutionTime;

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="ScheduledTaskInfo"/>
		/// </summary>
		public ScheduledTaskInfo(IRunnable runnable, IList<ISchedule> schedules, DateTime? nextExecutionTime)
		{
			this.runnable = runnable;
			// Clones each schedule so the info snapshot is independent of the live task. A null
			// schedules argument throws here.
			this.schedules = new List<ISchedule>();
			for (int i = 0; i < schedules.Count; i++)
				this.schedules.Add((ISchedule)schedules[i].Clone());
			// The time is stored exactly as passed in and is not recomputed from the cloned
			// schedules.
			this.nextExecutionTime = nextExecutionTime;
		}

		/// <summary>
		/// Получает цель запуска задачи
		/// </summary>
		public IRunnable Runnable
		{
			get { return runnable; }
		}

		/// <summary>
		/// Получает расписание выполнения задачи
		/// </summary>
		public IList<ISchedule> Schedules
		{
			get { return schedules; }
		}

		/// <summary>
		/// Получает время следующего запуска задачи
		/// </summary>
		public Nullable<DateTime> NextExecutionTime
		{
			get { return nextExecutionTime; }
		}
	}
}
