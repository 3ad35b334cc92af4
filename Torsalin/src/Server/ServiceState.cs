using Torsalin.Common.Threading;

namespace Torsalin.Server
{
    /// <summary>
    /// UnInitialized is 3, not the zero default, so a zero value means Initialized.
    /// </summary>
    public enum ServiceState
    {
        /// <summary>
        /// Инициализирован.
        /// </summary>
        Initialized = 0,

        /// <summary>
        /// Запущен.
        /// </summary>
        Started = 1,

        /// <summary>
        /// Остановлен.
        /// </summary>
        Stopped = 2,

        /// <summary>
        /// Не инициализирован.
        /// </summary>
        UnInitialized = 3
    }
}
