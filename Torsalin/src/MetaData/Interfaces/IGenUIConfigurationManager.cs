/*
 * The typed counterpart of the XML lookups: returns ObjectDefinition and ViewDefinition by name,
 * an IConfiguration by consumer, DOD name and configuration name, and the list of DOD names.
 */
using System.Collections.Generic;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.UI;

namespace Torsalin.MetaData.Interfaces
{
    public interface IGenUIConfigurationManager
    {
        ObjectDefinition GetDOD(string name);

        ViewDefinition GetDODView(string name);

        IConfiguration GetConfiguration(ConfigurationConsumerType consumer, string dodName, string configurationName);

        List<string> GetDODs();
    }
}
