/*
 * Finds raw XML nodes: a configuration by consumer, DOD name and configuration name, or a DOD or
 * DOD view node by name.
 */
using System.Xml.Linq;
using Torsalin.MetaData.Configuration;

namespace Torsalin.MetaData.Interfaces
{
    public interface IGenUIConfigurationFinder
    {
        XElement Get(ConfigurationConsumerType consumer, string dodName, string configurationName);

        XElement GetDodNode(string name);

        XElement GetDodViewNode(string name);
    }
}
