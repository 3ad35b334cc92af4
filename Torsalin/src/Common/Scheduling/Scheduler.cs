using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;

using Torsalin.Common.Threading;

namespace Torsalin.Common.Scheduling
{
	#region Scheduler
	/// <summary>
	/// Класс для запуска объектов <see cref="ISchedule"/>. По наступлению времени очередного запуска
	/// задания используется связанный с планировщиком экземпляр <see cref="IExecutor"/> для
	/// запуска объекта <see cref="IRunnable"/>.<br/>
	/// Для добавления и удаления объектов используются соответственно методы <see cref="IScheduler.AddTask"/> и
	/// <see cref="IScheduler.RemoveTask"/>.<br/>
	/// 
	/// Стандартный порядок использования:<br/>
	/// - Создание объекта <see cref="IExecutor"/><br/>
	/// - Создание объекта <see cref="Scheduler"/><br/>
	/// - Запуск методом <see cref="IScheduler.Start"/><br/>
	/// - Добавление заданий методом <see cref="IScheduler.AddTask"/><br/>
	/// - Остановка методом <see cref="IScheduler.Stop"/><br/>
	/// - Удаление объекта планировщика<br/>
	/// - Остановка объекта <see cref="IExecutor"/><br/>
	/// 
	/// Формат задания выполнения объекта <see cref="IRunnable"/> по определенному
	/// расписанию определяется набором объектов <see cref="ISchedule"/>. <see cref="SimpleSchedule"/>
	/// задает выполнение объекта с определенной периодичностью. <see cref="CronSchedule"/>
	/// определяет расписание выполнения задания при помощи набора параметров, приближенного
	/// к стандартному формату Unix Cron.
	/// </summary>
	public sealed class Scheduler: IScheduler, IDisposable
	{
		#region Event Class Members
		/// <summary>
		/// eventStop is manual-reset and stays set after Stop. eventUpdate is auto-reset, and each
		/// Set triggers one pass.
		/// </summary>
		private ManualResetEvent eventStop = new ManualResetEvent(false);
		private AutoResetEvent eventUpdate = new AutoResetEvent(false);

		// Для метода WaitExecutingTasks
		private ManualResetEvent eventWaiting = new ManualResetEvent(true);
		#endregion

		#region Class Members
		private Thread workThread = null;
		private List<ScheduledTask> taskList = new List<ScheduledTask>();

		internal IExecutor executor;
		private uint maxTaskCount;
		private bool disposed = false;
		#endregion

		#region System Time Check Members
		private System.Threading.Timer timer = null;
		private DateTime systemTime = DateTime.Now;
		private TimeSpan systemTimeDelta = new TimeSpan(0, 0, 10);
		private bool needCheckSystemTime = true;
		#endregion

		#region Constructor & Destructor
		/// <summary>
		/// Конструктор объекта планировщика
		/// </summary>
		/// <param name="maxTaskCount">максимально возможное количество заданий, добавленных
		/// в планировщик</param>
		/// <param name="executor">связанный экземпляр класса, выполняющий методы добавляемых заданий</param>
		public Scheduler(uint maxTaskCount, IExecutor executor)
		{
			// Проверка корректности исходных данных
			if ( executor == null )
				throw new ArgumentNullException("executor");

			this.maxTaskCount = maxTaskCount;
			this.executor = executor;
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~Scheduler()
		{
			Dispose(false);
		}
		#endregion

		#region Dispose Pattern Members
		/// <summary>
		/// Освобождает ресурсы, занимаемые объектом
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Освобождает ресурсы, занимаемые объектом
		/// </summary>
		/// <param name="disposing">true - Dispose()</param>
		private void Dispose(bool disposing)
		{
			if ( !disposed )
			{
				if ( eventStop != null )
				{
					eventStop.Close();
					eventStop = null;
				}

				if ( eventUpdate != null )
				{
					eventUpdate.Close();
					eventUpdate = null;
				}

				if ( eventWaiting != null )
				{
					eventWaiting.Close();
					eventWaiting = null;
				}

				if ( timer != null )
				{
					timer.Dispose();
					timer = null;
				}

				disposed = true;
			}
		}
		#endregion

		#region IScheduler Members
		void IScheduler.Start()
		{
			// Если поток уже создан, то ничего не делаем
			if ( workThread != null )
				return;

			// Сбрасываем события
			eventStop.Reset();
			eventUpdate.Reset();

			// Запускаем поток
			workThread = new Thread(new ThreadStart(ThreadProc));
			workThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

			try
			{
				workThread.Start();
			}
			catch ( Exception )
			{
				// Clearing the field lets Start be called again after a failed thread start.
				workThread = null;
				throw;
			}

			// Запускаем таймер
			systemTime = DateTime.Now + systemTimeDelta;
			// The first check happens one systemTimeDelta after start, which is when systemTime is
			// due.
			timer = new Timer(CheckSystemTime, null, systemTimeDelta, systemTimeDelta);
		}

		void IScheduler.Stop(int waitTimeout)
		{
			// Остановка таймера
			if ( timer != null )
			{
				timer.Dispose();
				timer = null;
			}

			// Если поток еще не создан, то ничего не делаем
			if ( workThread == null )
				return;

			// Устанавливаем событие для выхода из потока
			eventStop.Set();

			// Останавливаем поток
			if ( !workThread.Join(waitTimeout))
				workThread.Abort();

			// Удаляем поток
			workThread = null;
		}

		void IScheduler.AddTask(IRunnable runnable, IList<ISchedule> schedules)
		{
			// Создаем объект задания
			ScheduledTask task = new ScheduledTask(runnable, schedules);

			lock ( this )
			{
				// With maxTaskCount 0, every add fails.
				if ( taskList.Count >= maxTaskCount )
					throw new SchedulerException("Достигнуто максимально допустимое количество заданий");

				taskList.Add(task);
				// Wakes the thread so the wait interval is recalculated including the new task.
				eventUpdate.Set();
			}
		}

		bool IScheduler.RemoveTask(IRunnable runnable)
		{
			lock ( this )
			{
				foreach ( ScheduledTask task in taskList )
				{
					if ( task.Runnable.Equals(runnable) )
					{
						// Returning right after Remove avoids enumerating the modified list. Only
						// the first matching task is removed.
						taskList.Remove(task);
						return true;
					}
				}
			}
			return false;
		}

		void IScheduler.Clear()
		{
			// Удаляем все объекы из внутреннего списка
			lock ( this )
			{
				taskList.Clear();
			}
		}

		bool IScheduler.WaitExecutingTasks(int waitTimeout)
		{
			// Ожидаем, когда будут выполнены все потоки
			if ( !eventWaiting.WaitOne(waitTimeout, false))
				// Время вышло, возвращаем false
				return false;

			return true;
		}

		IList<ScheduledTaskInfo> IScheduler.GetSheduledTasks()
		{
			lock ( this )
			{
				List<ScheduledTaskInfo> result = new List<ScheduledTaskInfo>();

				foreach ( ScheduledTask task in taskList )
				{
					result.Add(new ScheduledTaskInfo(task.Runnable, task.Schedules, task.NextExecutionTime));
				}

				return result;
			}
		}
		#endregion

		#region IScheduler Properties
		IExecutor IScheduler.Executor
		{
			get { return executor; }
		}

		uint IScheduler.MaxTaskCount
		{
			get { lock ( this ) { return maxTaskCount; } }
			// Lowering the limit below the current count keeps the existing tasks and only blocks
			// further adds.
			set { lock ( this ) { maxTaskCount = value; } }
		}
		#endregion

		#region Thread Proc
		/// <summary>
		/// WaitAny returns 1 only for eventStop, so a timeout or eventUpdate both lead to a pass.
		/// When both events are set, index 0 wins, so one pass still runs before the stop is seen.
		/// </summary>
		private void ThreadProc()
		{
			try
			{
				// Массив ссылок для ожидания установки событий
				WaitHandle[] waitHandles = new WaitHandle[] { eventUpdate, eventStop };

				// Время ожидания обработки события
				Int32 waitInterval = 0;

				// Рассчитываем времена выполнения заданий
				UpdateNextExecutionTimes();

				// Основной цикл
				while ( WaitHandle.WaitAny(waitHandles, waitInterval, false) != 1 )
				{
					// Сбрасываем состояние системы на ожидание
					eventWaiting.Reset();

					// eventWaiting stays reset only while due tasks are being handed to the
					// executor, so WaitExecutingTasks returns true between passes.
					try
					{
						// Выполняем все задания, для которых пришло время выполнения
						foreach ( ScheduledTask task in GetTasksForExecution(DateTime.Now) )
						{
							// Выполняем задание
							try
							{
								// An exception from one task is swallowed so that the remaining
								// due tasks still run.
								executor.Execute(task.Runnable);
							}
							catch ( Exception ) {}
						}
					}
					finally
					{
						// Устанавливаем событие завершения обработки по расписанию
						eventWaiting.Set();
					}

					// Рассчитываем время следующего события
					waitInterval = GetWaitInterval(DateTime.Now);
				}
			}
			catch ( ThreadAbortException ) {}
			catch ( Exception ) {}
		}
		#endregion

		#region Execution Time Calculate
		private void UpdateNextExecutionTimes()
		{
			lock ( this )
			{
				// Текущая дата
				DateTime dt = DateTime.Now;

				foreach ( ScheduledTask task in taskList )
				{
					// All tasks are recomputed from the same timestamp.
					task.UpdateNextExecutionTime(dt);
				}

				// Генерируем событие для корректности внутреннего состояния
				eventUpdate.Set();
			}
		}

		/// <summary>
		/// The next time is advanced inside the lock, before the task is handed off, so each due
		/// time is returned only once. Execution happens outside the lock, so executor calls do not
		/// hold up AddTask or RemoveTask.
		/// </summary>
		private IList<ScheduledTask> GetTasksForExecution(DateTime checkTime)
		{
			List<ScheduledTask> result = new List<ScheduledTask>();

			lock ( this )
			{
				foreach ( ScheduledTask task in taskList )
				{
					if ( task.NextExecutionTime != null &&
						task.NextExecutionTime <= checkTime )
					{
						// Добавляем в список заданий для выполнения
						result.Add(task);

						// Расчитываем для него следующее событие
						task.UpdateNextExecutionTime(checkTime);
					}
				}
			}

			return result;
		}

		#region Wait Interval Calculate
		/// <summary>
		/// Returns Timeout.Infinite when no task has a next time, so only eventUpdate or eventStop
		/// wakes the thread. Returns 0 for an overdue task. Waits longer than Int32.MaxValue ms
		/// (about 24.8 days) are clamped. For example, a task due in 30 days (2,592,000,000 ms)
		/// gets a wait of 2,147,483,647 ms, after which the loop finds nothing due and computes
		/// again.
		/// </summary>
		private int GetWaitInterval(DateTime checkTime)
		{
			// Дата первого из доступных заданий
			DateTime firstTime = DateTime.MaxValue;

			lock ( this )
			{
				foreach ( ScheduledTask task in taskList )
				{
					if ( task.NextExecutionTime != null &&
						task.NextExecutionTime < firstTime )
					{
						firstTime = (DateTime)task.NextExecutionTime;
					}
				}

				// Если firstExecutionTime не определено, то события нет
				if ( firstTime == DateTime.MaxValue )
					return unchecked((int)System.Threading.Timeout.Infinite);

				// Если firstTime перешло в прошлое, то возвращаем 0
				if ( firstTime < checkTime )
					return 0;

				// Длительность интервала не должна превышать диапазона типа Int32 (< 25 дней)
				if ( (firstTime - checkTime).Ticks / TimeSpan.TicksPerMillisecond > Int32.MaxValue )
					return Int32.MaxValue;

				// Возвращаем длительность интервала в мс
				return (int)((firstTime - checkTime).Ticks / TimeSpan.TicksPerMillisecond);
			}
		}
		#endregion
		#endregion

		#region System Time Check
		/// <summary>
		/// systemTime holds the expected time of this tick. A deviation above systemTimeDelta (10
		/// s) in either direction means the clock was moved. For example, setting the clock back
		/// one hour gives a delta of about 3600 s, and all run times are recomputed.
		/// </summary>
		private void CheckSystemTime(object stateInfo)
		{
			// Рассчитываем разницу между внутренним и системным временем
			TimeSpan delta = DateTime.Now - systemTime;

			// Отрицательное значение не имеет смысла
			if ( delta < TimeSpan.Zero )
				delta = -delta;

			// Если расхождение системного времени с внутренним больше 10 сек,
			// то надо пересчитать времена наступления событий
			if ( needCheckSystemTime && delta > systemTimeDelta )
				OnSystemTimeChanged();

			// Обновляем системное время
			systemTime = DateTime.Now + systemTimeDelta;
		}

		private void OnSystemTimeChanged()
		{
			// Monitor is reentrant, so UpdateNextExecutionTimes can take the same lock again here.
			lock ( this )
			{
				// Обновляем время ближайшего события
				UpdateNextExecutionTimes();

				// Устанавливаем событие обновления
				eventUpdate.Set();
			}
		}
		#endregion
	}
	#endregion

	#region Exceptions
	[Serializable]
	public class SchedulerException: Exception
	{
		public SchedulerException(string message)
			: base(message) {}

		public SchedulerException(string message, Exception inner)
			: base(message, inner) {}
	}
	#endregion
}
