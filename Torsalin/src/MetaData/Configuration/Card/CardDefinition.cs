/*
 * Defines the serializable shape of a card and its columns. A CardDefinition ties a name, caption
 * and client context to an ObjectDefinition and a list of ConfigItemDefinition entries. A
 * CardColumnDefinition pairs a column name and caption with a visualizer that is typed only by its
 * interface. Both classes carry RegisterAsKnownType alongside their DataContract attributes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Torsalin.Common;
using Torsalin.Common.Extensions;
using Torsalin.Exceptions;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.UI.Visualizers;
using Torsalin.MetaData.Interfaces;
using Torsalin.ReferenceCollector;

namespace Torsalin.MetaData.Configuration.Card
{
    /// <summary>
    /// Visualizer is declared as IVisualizer, so each concrete visualizer class is listed here so
    /// that the DataContract serializer can resolve the actual type behind the interface when
    /// reading or writing a column.
    /// </summary>
    [RegisterAsKnownType]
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
    public class CardColumnDefinition : IConfiguration
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public IVisualizer Visualizer { get; set; }
    }

    [DataContract]
    [KnownType(typeof(ConfigItemDefinition))]
    [KnownType(typeof(ObjectDefinition))]
    [RegisterAsKnownType]
    public class CardDefinition : IConfiguration
    {
        public CardDefinition()
        {
            // Items has a private setter, so this is the only place the list is created; code
            // building a card adds entries to it.
            Items = new List<ConfigItemDefinition>();
        }

        [DataMember]
        public string ClientContext { get; set; }

        /// <summary>
        /// ObjectDefinition and ConfigItemDefinition are declared as known types on this class so
        /// the serializer can handle Dod and the Items entries.
        /// </summary>
        [DataMember]
        public ObjectDefinition Dod { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public List<ConfigItemDefinition> Items { get; private set; }
    }
}
