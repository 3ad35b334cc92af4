namespace Torsalin.Common.Threading
{
    /// <summary>
    /// Owner задачи.
    /// </summary>
    public interface ITaskOwner
    {
        /// <summary>
        /// Вызывается при старте задачи.
        /// </summary>
        /// <param name="runnable"></param>
        void OnTaskStarted(IRunnable runnable);

        /// <summary>
        /// Вызывается при завершении задачи (Complete, Failed, Cancelled)
        /// </summary>
        /// <param name="completeEvent"></param>
        void OnTaskCompleted(TaskCompleteEvent completeEvent);
    }
}
