/*
 * Describes how a data object's properties appear in the UI. A ViewDefinition holds a list of view
 * properties and client methods, and each ViewDefinitionProperty lists the visualizers that render
 * it. Properties are looked up by name the same way as on an ObjectDefinition, throwing
 * GenUIConfigurationException on a miss unless the caller turns that off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Torsalin.Common;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.UI.Visualizers;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Configuration.UI
{
	[DataContract, RegisterAsKnownType, KnownType(typeof(ClientMethod))]
	public class ViewDefinition
        : IConfiguration
	{
		[DataMember]
		public string Name { get; private set; }
		[DataMember]
		public string ClientContext { get; set; }
		[DataMember]
		public List<ViewDefinitionProperty> Properties { get; private set; }
		[DataMember]
		public List<IClientMethod> ClientMethods { get; private set; }
		
		/// <summary>
		/// There is no parameterless constructor and Name has a private setter, so the name is
		/// fixed at construction or by deserialization.
		/// </summary>
		public ViewDefinition(string name)
		{
			Name = name;
			Properties = new List<ViewDefinitionProperty>();
			ClientMethods = new List<IClientMethod>();
		}

		public ViewDefinitionProperty GetPropertyByName(string name, bool throwOnNotFound = true)
		{
			// With duplicate names the first match wins. When throwOnNotFound is false, a miss
			// returns null.
			var p = Properties.FirstOrDefault(x => x.Name == name);
			if (p == null && throwOnNotFound)
				throw new GenUIConfigurationException(
					string.Format("DOD.UI '{0}' hasn't property '{1}'.", Name, name));
			return p;
		}
	}

	/// <summary>
	/// Each concrete visualizer that can sit in the interface-typed Visualizers list is named here
	/// so that deserialization accepts it.
	/// </summary>
	[DataContract]
	[KnownType(typeof(BaseVisualizer))]
	[KnownType(typeof(LabelVisualizer))]
	[KnownType(typeof(TextBoxVisualizer))]
	[KnownType(typeof(DateTimeVisualizer))]
	[KnownType(typeof(NumericBoxVisualizer))]
	[KnownType(typeof(ImageVisualizer))]
	[KnownType(typeof(CheckBoxVisualizer))]
	[KnownType(typeof(CoordinateVisualizer))]
	[KnownType(typeof(ComboBoxVisualizer))]
	[KnownType(typeof(ComboBoxItemsVisualizer))]
	[KnownType(typeof(ComboBoxDataSourceVisualizer))]
	[KnownType(typeof(SelectionBoxVisualizer))]
	[KnownType(typeof(InvisibleVisualizer))]
	public class ViewDefinitionProperty
	{
		[DataMember] 
		public string Name { get; set; }
		[DataMember]
		public string Caption { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public bool ReadOnly { get; set; }
		[DataMember]
		public bool PrimaryKey { get; set; }
		[DataMember]
		public bool IsPreferredForDisplay { get; set; }
		/// <summary>
		/// Type has no DataMember, so the data-contract serializer doesn't write it, unlike the
		/// name-backed Type on the DOD property.
		/// </summary>
		public Type Type { get; set; }
		[DataMember]
		public List<IVisualizer> Visualizers { get; private set; }

		public ViewDefinitionProperty()
		{
			Visualizers = new List<IVisualizer>();
		}

		public override string ToString()
		{
			// Formats as Caption(Name): Caption "Price" and Name "Cost" give "Price(Cost)".
			return string.Format("{0}({1})", Caption, Name);
		}
	}
}
