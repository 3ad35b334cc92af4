using System;
using System.Collections.Generic;

namespace Torsalin.Common.Threading
{
    /// <summary>
    ///     Интерфейс задачи
    /// </summary>
    public interface IRunnable
    {
        /// <summary>
        ///     Выполняет задачу.
        /// </summary>
        void Run();

        /// <summary>
        /// Наименование задачи.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Статус задачи.
        /// </summary>
        TaskState State { get; set; }

        /// <summary>
        /// Время помещения в очередь.
        /// </summary>
        DateTime PooledTime { get; set; }
    }

    /// <summary>
    /// A composite task that also exposes the list of tasks it groups; it is itself an IRunnable
    /// and can be queued like one.
    /// </summary>
    public interface IRunnableList : IRunnable
    {
        IList<IRunnable> RunnableList { get; }
    }
}
