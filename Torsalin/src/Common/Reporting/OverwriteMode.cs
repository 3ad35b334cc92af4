/*
 * Lists overwrite modes: none, overwrite, or add a suffix.
 */
namespace Torsalin.Common.Reporting
{
    public enum OverwriteMode
    {
        None,
        Overwrite,
        Suffix
    }
}
