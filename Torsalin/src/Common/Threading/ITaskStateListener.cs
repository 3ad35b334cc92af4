namespace Torsalin.Common.Threading
{
    /// <summary>
    /// Слушатель состояний задач.
    /// </summary>
    public interface ITaskStateListener
    {
        /// <summary>
        /// Receives each state change of tasks run by an executor.
        /// </summary>
        void OnTaskStateChange(TaskStateChangeEvent changeEvent);
    }
}
