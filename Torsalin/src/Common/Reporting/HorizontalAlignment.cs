/*
 * Lists horizontal cell alignments that IExcelWriter.CreateStyle can apply.
 */
namespace Torsalin.Common.Reporting
{
    public enum HorizontalAlignment
    {
        General,
		Left,
		Center,
		Right,
		Fill,
		Justify,
		CenterContinuous,
		Distributed
    }
}
