namespace Torsalin.Common.Threading
{
    /// <summary>
    /// Состояние задачи
    /// </summary>
    public enum TaskState
    {
        /// <summary>
        /// Default value, before the task is pooled. Completed, Failed and Canceled are the end
        /// states.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// В очереди
        /// </summary>
        Pooled = 1,

        /// <summary>
        /// Выполняется
        /// </summary>
        Started = 2,

        /// <summary>
        /// Завершена
        /// </summary>
        Completed = 3,

        /// <summary>
        /// Завершена с ошибкой
        /// </summary>
        Failed = 4,

        /// <summary>
        /// Отменена
        /// </summary>
        Canceled = 5
    }
}
