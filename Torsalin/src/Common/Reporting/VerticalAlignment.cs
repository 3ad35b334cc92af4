/*
 * Lists vertical cell alignments that IExcelWriter.CreateStyle can apply.
 */
namespace Torsalin.Common.Reporting
{
    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Justify,
        Distributed
    }
}
