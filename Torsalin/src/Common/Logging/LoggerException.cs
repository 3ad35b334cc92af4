namespace Torsalin.Common.Logging
{
    using System;

    /// <summary>
    /// исключения для логгера
    /// </summary>
    [Serializable]
    public class LoggerException : System.Exception
    {
        /// <summary>
        /// Создает экземпляр LoggerException
        /// </summary>
        /// <param name="message">сообщение об ошибке</param>
        public LoggerException(string message)
            : base(message) { }

        /// <summary>
        /// Создает экземпляр LoggerException
        /// </summary>
        /// <param name="message">сообщение об ошибке</param>
        /// <param name="inner">внутренюю ошибку</param>
        public LoggerException(string message, Exception inner)
            : base(message, inner) { }
    }
}
