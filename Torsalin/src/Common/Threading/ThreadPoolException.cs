/*
 * Exception the pool throws when it is already shut down, its queue is full, or a worker cannot
 * start.
 */
using System;

namespace Torsalin.Common.Threading
{
    [Serializable]
    // исключение, возникающее в работе пула потоков
    public class ThreadPoolException: Exception
    {
        public ThreadPoolException( string message ) : base( message )
        {

        }
        /// <summary>
        /// AddThread uses this overload to keep the worker start failure as the inner exception.
        /// </summary>
        public ThreadPoolException( string message, Exception inner ) : base( message, inner )
        {

        }
    }
}
