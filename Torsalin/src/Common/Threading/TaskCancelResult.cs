namespace Torsalin.Common.Threading
{
    /// <summary>
    /// Результат отмены задачи.
    /// </summary>
    public enum TaskCancelResult
    {
        /// <summary>
        /// Отменено
        /// </summary>
        Success = 0,

        /// <summary>
        /// Задача не найдена
        /// </summary>
        TaskNotFound = 1,

        /// <summary>
        /// Ожидание ответа не удалось
        /// </summary>
        WaitTimeout = 2
    }
}
