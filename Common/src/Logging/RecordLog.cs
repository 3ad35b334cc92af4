/*
 * Holds one process-wide flag in a static field, false until set.
 */
namespace Common.Logging
{
    public class RecordLog
    {
        public static bool IsActive;
    }
}
