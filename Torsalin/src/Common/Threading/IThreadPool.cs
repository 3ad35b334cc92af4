using System;

namespace Torsalin.Common.Threading
{
    /// <summary>
    /// Интерфейс пула потоков.
    /// </summary>
    public interface IThreadPool : IDisposable
    {
        /// <summary>
        /// Отмена выполнения задачи
        /// </summary>
        /// <param name="runnable"></param>
        /// <param name="waitTimeout"></param>
        /// <returns></returns>
        TaskCancelResult Cancel(IRunnable runnable, int waitTimeout);

        /// <summary>
        /// Текущий размер пула.
        /// </summary>
        uint Count { get; }

        /// <summary>
        /// Добавить задачу в очередь.
        /// </summary>
        /// <param name="runnable"></param>
        /// <param name="owner"></param>
        void Execute(IRunnable runnable, ITaskOwner owner);

        /// <summary>
        /// Максимальное колличество задач.
        /// </summary>
        uint MaxPoolSize { get; set; }

        /// <summary>
        /// Остановить пул.
        /// </summary>
        /// <returns></returns>
        bool Shutdown();

        /// <summary>
        /// Остановить пул.
        /// </summary>
        /// <param name="includeWorkingTask"></param>
        /// <param name="includeQueuedTask"></param>
        /// <param name="waitTimeout"></param>
        /// <returns></returns>
        bool Shutdown(bool includeWorkingTask, bool includeQueuedTask, int waitTimeout);

        /// <summary>
        /// Остановить пул.
        /// </summary>
        /// <param name="waitTimeout"></param>
        /// <returns></returns>
        bool Shutdown(int waitTimeout);
    }
}
