/*
 * Adds a read-only Inherits string to a named configuration.
 */
namespace Torsalin.MetaData.Interfaces
{
    public interface IConfigurationWithInheritance : IConfiguration
    {
        string Inherits { get; }
    }
}
