/*
 * A named visualizer with a default data definition, a rules list, a consumer type and a display
 * member, copied through Clone.
 */
using System.Collections.Generic;
using Torsalin.MetaData.Configuration;

namespace Torsalin.MetaData.Interfaces
{
    public interface IVisualizer
    {
        string Name { get; }

        IDataDefinition DefaultRule { get; set; }

        List<IRule> Rules { get; }

        ConfigurationConsumerType Consumer { get; set; }

        string DisplayMember { get; set; }

        IVisualizer Clone();
    }
}
