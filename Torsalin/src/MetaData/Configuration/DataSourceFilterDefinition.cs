/*
 * Serializable filter on one object property: a condition plus its data definitions, each a fixed
 * DataValueDefinition or a nested DataSourceDefinition, as the known types allow.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torsalin.Common.Querying.Filters;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Configuration
{
    [DataContract]
    [KnownType(typeof(DataValueDefinition))]
    [KnownType(typeof(DataSourceDefinition))]
    public class DataSourceFilterDefinition
    {
        /// <summary>
        /// Свойство объекта.
        /// </summary>
        [DataMember]
        public string Property { get; set; }
        /// <summary>
        /// Условие фильтра.
        /// </summary>
        [DataMember]
        public FilterCondition Condition { get; set; }

        [DataMember]
        public List<IDataDefinition> DataSources { get; private set; }

        /// <summary>
        /// Starts with an empty list so items can be added directly.
        /// </summary>
        public DataSourceFilterDefinition()
        {
            DataSources = new List<IDataDefinition>();
        }
    }
}
