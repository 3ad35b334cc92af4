/*
 * Lists cell border line styles, and None is the default for each side in
 * IExcelWriter.CreateBorderStyle.
 */
namespace Torsalin.Common.Reporting
{
    public enum BorderStyle
    {
        None,
		Thin,
		Medium,
		Dashed,
		Dotted,
		Thick,
		Double,
		Hair,
		MediumDashed,
		DashDot,
		MediumDashDot,
		DashDotDot,
		MediumDashDotDot,
		SlantDashDot
    }
}
