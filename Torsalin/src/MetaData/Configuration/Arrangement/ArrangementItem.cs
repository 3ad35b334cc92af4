/*
 * Describes a serializable tree node of arrangement configuration: each item carries identifying
 * and display strings plus a list of child items of the same type, so a whole hierarchy
 * round-trips through DataContract serialization as nested Items lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Configuration.Arrangement
{
    [DataContract]
    public class ArrangementItem : IConfiguration
    {
        public ArrangementItem()
        {
            // Items has a private setter, so the list is created once here and callers add
            // children to it rather than replacing it.
            Items = new List<ArrangementItem>();
        }

        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string ExtraData { get; set; }

        [DataMember]
        public string Image { get; set; }

        [DataMember]
        public List<ArrangementItem> Items { get; private set; }

        public override string ToString()
        {
            // Example: Caption "Main", Name "root" and three children give "Main Name: root Items:
            // 3".
            return string.Format("{0} Name: {1} Items: {2}",
                Caption, Name, Items.Count);
        }
    }
}
