using System.Collections.Generic;

namespace Torsalin.Common.Threading
{
    /// <summary>
    /// Defines a method for managing execution of <see cref="IRunnable">Tasks</see>.
    /// </summary>
    public interface IExecutor
    {
        /// <summary>
        ///     Запустить
        /// </summary>
        void Start();

        /// <summary>
        ///     Остановить
        /// </summary>
        /// <param name="waitTimeout">Ожидание завершения</param>
        void Stop(int waitTimeout);

        /// <summary>
        ///     Добавить в очередь
        /// </summary>
        /// <param name="runnable">Задача</param>
        void Execute(IRunnable runnable);


        /// <summary>
        ///     Отмена выполнения задачи
        /// </summary>
        /// <param name="runnable">Задача</param>
        /// <param name="waitTimeout">Ожидание результата.</param>
        /// <returns>Статус отмены</returns>
        TaskCancelResult Cancel(IRunnable runnable, int waitTimeout);

        /// <summary>
        /// Добавить listener.
        /// </summary>
        /// <param name="callback"></param>
        void AddTaskStateListener(ITaskStateListener callback);

        /// <summary>
        /// Удалить listener.
        /// </summary>
        /// <param name="callback"></param>
        void RemoveTaskStateListener(ITaskStateListener callback);

        /// <summary>
        /// Исполняется ли задача.
        /// </summary>
        /// <param name="runnable"></param>
        /// <returns></returns>
        bool IsExecuting(IRunnable runnable);

        /// <summary>
        /// Список выполняющихся задач.
        /// </summary>
        IList<IRunnable> ExecutingTasks { get; }
    }
}
