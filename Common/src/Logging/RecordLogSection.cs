/*
 * Declares an empty class with no members or behaviour.
 */
namespace Common.Logging
{
    public class RecordLogSection
    {
    }
}
