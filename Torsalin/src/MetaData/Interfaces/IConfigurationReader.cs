/*
 * Builds an IConfiguration from one XML element.
 */
using System.Xml.Linq;

namespace Torsalin.MetaData.Interfaces
{
    public interface IConfigurationReader
    {
        IConfiguration Get(XElement elem);
    }
}
