/*
 * Lists cell value kinds, and inside this namespace the name hides System.ValueType.
 */
namespace Torsalin.Common.Reporting
{
    public enum ValueType
    {
        Boolean,
		Number,
		Error,
		SharedString,
		String,
		InlineString,
		Date
    }
}
