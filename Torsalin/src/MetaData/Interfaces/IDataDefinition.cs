/*
 * Holds a settable ReturnType string and hands out copies of itself through Clone.
 */
namespace Torsalin.MetaData.Interfaces
{
    public interface IDataDefinition
    {
        string ReturnType { get; set; }

        IDataDefinition Clone();
    }
}
