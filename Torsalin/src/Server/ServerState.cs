using Torsalin.Common.Threading;

namespace Torsalin.Server
{
    /// <summary>
    /// Startup goes Stopped, then Starting, then CoreStarted, then Started.
    /// </summary>
    public enum ServerState
    {
        /// <summary>
        /// Сервер остановлен.
        /// </summary>
        Stopped = 0,

        /// <summary>
        /// Сервер запускается.
        /// </summary>
        Starting = 1,

        /// <summary>
        /// Ядро сервера запущено.
        /// </summary>
        CoreStarted = 2,

        /// <summary>
        /// Сервер запущен.
        /// </summary>
        Started = 3,

        /// <summary>
        /// Negative value, outside the normal startup order.
        /// </summary>
        Failed = -1
    }
}
