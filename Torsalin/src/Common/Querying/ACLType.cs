/*
 * Lists access-control modes: none, by type or by object.
 */
namespace Torsalin.Common.Querying
{
    public enum ACLType
    {
        No,
        ByType,
        ByObject
    }
}
