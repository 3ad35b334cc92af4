using System;
using System.Collections.Generic;
using Torsalin.Common.Threading;

namespace Torsalin.Common.Scheduling
{
    /// <summary>
    /// Интерфейс планировщика
    /// </summary>
    public interface IScheduler : IDisposable
    {
        /// <summary>
        /// Пуск планировщика
        /// </summary>
        void Start();
        /// <summary>
        /// Остановка планировщика
        /// </summary>
        /// <param name="waitTimeout">Таймаут ожидания остановки, если блокируется, то запускается ThreadAbort</param>
        void Stop(int waitTimeout);
        /// <summary>
        /// Добавить задачу
        /// </summary>
        /// <param name="runnable">Выполняемый объект</param>
        /// <param name="schedules">План выполнения</param>
        void AddTask(IRunnable runnable, IList<ISchedule> schedules);
        /// <summary>
        /// Tasks are identified by the IRunnable instance given to AddTask; the bool reports
        /// whether such a task was removed.
        /// </summary>
        bool RemoveTask(IRunnable runnable);


        /// <summary>
        /// Удаление всех задач из планировщика
        /// </summary>
        void Clear();
        /// <summary>
        /// Ожидание выполнения всех задач, но не более указанного таймаута
        /// </summary>
        /// <returns>При возвращении false задачи все еще не выполнены</returns>
        bool WaitExecutingTasks(int waitTimeout);


        /// <summary>
        /// Получение списка запланированных задач
        /// </summary>
        IList<ScheduledTaskInfo> GetSheduledTasks();

        IExecutor Executor { get; }

        uint MaxTaskCount { get; set; }
    }
}
