/*
 * Receives each logged message together with its source name and level.
 */
namespace Torsalin.Common.Logging
{
    public interface ILogListener
    {
        string Name { get; }
        void NewMessage(string sourceName, LoggingLevel loggingLevel, object message);
    }
}
