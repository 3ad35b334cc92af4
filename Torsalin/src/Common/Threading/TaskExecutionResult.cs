namespace Torsalin.Common.Threading
{
    /// <summary>
    /// Результаты выполнения задачи.
    /// </summary>
    public enum TaskExecutionResult
    {
        /// <summary>
        /// Успешно завершена
        /// </summary>
        Succeeded = 0,

        /// <summary>
        /// Завершена с ошибкой
        /// </summary>
        Failed = 1,

        /// <summary>
        /// Отменена
        /// </summary>
        Canceled = 2
    }
}
