/*
 * Turns Item or Column elements into item definitions. Type and key flag come from the DOD
 * property, while caption, description, read-only flag and visualizer default to the matching view
 * property. Both lookups use the view's name, so the DOD and its view are expected to share a
 * name.
 */
using Torsalin.Common.Extensions;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Helpers;
using Torsalin.MetaData.Configuration.UI;
using System.Xml.Linq;
using Torsalin.MetaData.Interfaces;
using Torsalin.ReferenceCollector;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Torsalin.MetaData.Readers
{
	public static class ConfigItemReader
	{
		public static List<ConfigItemDefinition> ParseConfigItemSection(XElement x, ViewDefinition view)
		{
			var result = new List<ConfigItemDefinition>();
			if (x != null)
			{
				// All Item children come first, then all Column children, however they are
				// interleaved in the XML.
				foreach (var i in x.Elements("Item").Concat(x.Elements("Column")))
				{
					result.Add(ParseConfigItemDefinition(i, view));
				}
			}
			return result;
		}

        private static ConfigItemDefinition ParseConfigItemDefinition(XElement x, ViewDefinition view)
        {
            var result = new ConfigItemDefinition();
            result.Name = PropertyHelper.GetObligatoryAttribute(x, "Name");
            var objDef = RC.Get<IGenUIConfigurationManager>().GetDOD(view.Name);
            var proptyDef = objDef.GetPropertyByName(result.Name, true);
            var viewPropDef = view.GetPropertyByName(result.Name, true);
            result.Type = proptyDef.Type;
            result.PrimaryKey = proptyDef.PrimaryKey;
            result.Caption = x.Attribute("Caption").SafeValue(viewPropDef.Caption);
            result.Description = x.Attribute("Description").SafeValue(viewPropDef.Description);
            result.ReadOnly = x.Attribute("ReadOnly").SafeValue(viewPropDef.ReadOnly);
            result.Visible = x.Attribute("Visible").SafeValue(true);
            // An explicit Visualizer element is parsed with the property's rules. Otherwise the
            // first view visualizer whose Consumer flags include Grid is used, or null if none
            // does.
            result.Visualizer = x.Element("Visualizer") != null ? VisualizerReader.ParseVisualizer(x.Element("Visualizer"), objDef, proptyDef, proptyDef.Rules) :
                viewPropDef.Visualizers.FirstOrDefault(v => (v.Consumer & ConfigurationConsumerType.Grid) == ConfigurationConsumerType.Grid);
            return result;
        }
    }

}
