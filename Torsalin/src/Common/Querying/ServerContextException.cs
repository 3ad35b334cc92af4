/*
 * Defines an exception type that adds no state of its own, carrying only a message and,
 * optionally, a wrapped cause.
 */
using System;

namespace Torsalin.Common.Querying
{
    [Serializable]
    public class ServerContextException : Exception
    {
        public ServerContextException(string message) : base(message) { }
        /// <summary>
        /// Keeps the underlying exception as InnerException, so its type and stack trace stay
        /// available to handlers.
        /// </summary>
        public ServerContextException(string message, Exception innerException) : base(message, innerException) { }
    }
}
