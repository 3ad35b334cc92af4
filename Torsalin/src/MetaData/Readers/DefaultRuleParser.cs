/*
 * Finds the DataSource element that describes a property's default value and hands it to
 * DataSourceReader, with the property type as the fallback value type.
 */
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Interfaces;
using System;
using System.Xml.Linq;

namespace Torsalin.MetaData.Readers
{
    internal class DefaultRuleParser
    {
        /// <summary>
        /// Accepts a DataSource node itself, an Init node, or a property node holding Init and then
        /// DataSource. Returns null whenever that chain is broken.
        /// </summary>
        public IDataDefinition ParseDefaultRule(XElement propNode, Type PropType, Type typeOfCurrentObject)
        {
            XElement dsNode = null;
            if (propNode.Name == "DataSource")
            {
                dsNode = propNode;
            }
            else if (propNode.Name == "Init")
            {
                dsNode = propNode.Element("DataSource");
            }
            else
            {
                dsNode = propNode.Element("Init");
                if (dsNode == null) return null;
                dsNode = dsNode.Element("DataSource");
            }
            if (dsNode == null)
                return null;

            return DataSourceReader.GetDataSource(dsNode, typeOfCurrentObject, PropType);
        }
    }
}
