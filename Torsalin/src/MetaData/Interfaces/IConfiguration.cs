/*
 * The least a configuration exposes: a read-only Name.
 */
namespace Torsalin.MetaData.Interfaces
{
    public interface IConfiguration
    {
        string Name { get; }
    }
}
