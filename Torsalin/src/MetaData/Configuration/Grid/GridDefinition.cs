/*
 * Describes a grid as serializable configuration: its data object definition, data source,
 * columns, client actions and UI filters, plus an optional parent grid. The constructor creates
 * the three lists empty, and their private setters mean they are filled in place. ClientMethod is
 * declared as a known type so that the interface-typed Actions list can deserialize its elements.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.Grid;
using Torsalin.MetaData.Interfaces;


namespace Torsalin.MetaData.Configuration.Grid
{
	[DataContract]
    [KnownType(typeof(ClientMethod))]
	public class GridDefinition : IGridConfiguration
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string NativeName { get; set; }
		[DataMember]
		public string Inherits { get; set; }
		[DataMember]
		public string ClientContext { get; set; }
		/// <summary>
		/// Parent is also a data member, so serializing a grid writes its whole parent chain with
		/// it. Its setter is internal to this assembly.
		/// </summary>
		[DataMember]
		public GridDefinition Parent { get; internal set; }
		[DataMember]
		public ObjectDefinition Dod { get; set; }
		[DataMember]
		public DataSourceDefinition DataSource { get; set; }
		[DataMember]
		public bool ReadOnly { get; set; }
		[DataMember]
		public string EditCard { get; set; }
		[DataMember]
		public List<ConfigItemDefinition> Columns { get; private set; }
        [DataMember]
        public List<IClientMethod> Actions { get; private set; }
        [DataMember]
        public List<UIFilterDefinition> UIFilters { get; private set; }

		public GridDefinition()
		{
            this.Actions = new List<IClientMethod>();
		    this.Columns = new List<ConfigItemDefinition>();
            this.UIFilters = new List<UIFilterDefinition>();
		}
	}
}
