/*
 * Holds one user-facing grid filter as a data contract; the KnownType attributes let
 * DataContractSerializer write and read the DataValueDefinition and DataSourceDefinition objects
 * that sit in DataSources behind the IDataDefinition interface.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torsalin.Common.Querying.Filters;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Configuration.Grid
{
    /// <summary>
    /// Фильтр грида, который показывается пользователю: свойство, условие и визуализатор ввода
    /// значения; значения для выбора берутся из DataSources.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DataValueDefinition))]
    [KnownType(typeof(DataSourceDefinition))]
    public class UIFilterDefinition
    {
        [DataMember]
        public string Caption { get; set; }
        [DataMember]
        public string Property { get; set; }
        [DataMember]
        public FilterCondition Condition { get; set; }
        [DataMember]
        public IVisualizer Visualizer { get; set; }
        [DataMember]
        public int? Width { get; set; }
        /// <summary>
        /// The setter is private, so callers add to the list the constructor creates rather than
        /// replacing it.
        /// </summary>
        [DataMember]
        public List<IDataDefinition> DataSources { get; private set; }

        public UIFilterDefinition()
        {
            // DataContractSerializer does not run constructors when it reads, so after
            // deserialization the list comes only from the serialized data.
            DataSources = new List<IDataDefinition>();
        }
    }
}
