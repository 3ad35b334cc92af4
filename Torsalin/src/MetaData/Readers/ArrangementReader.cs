/*
 * Builds a tree of arrangement items from an XML element and its nested Item children, and returns
 * the root item as the configuration. A single recursive method reads every node and passes the
 * parent down, so each item's ID is built from the chain of names above it.
 */
using System;
using System.Xml.Linq;
using Torsalin.Common.Extensions;
using Torsalin.MetaData.Configuration.Arrangement;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Readers
{
    public class ArrangementReader : IConfigurationReader
    {
        public IConfiguration Get(XElement elem)
        {
            return parseElement(elem, null);
        }

        /// <summary>
        /// Parent is null only for the root. Recursion is depth-first in document order, so
        /// children keep their XML order in Items.
        /// </summary>
        private ArrangementItem parseElement(XElement elem, ArrangementItem parent) 
        {
            ArrangementItem item = new ArrangementItem();
            string name = elem.Attribute("Name").SafeValue();
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new GenUIConfigurationException("Attribute '{1}' is expected{0}{2}".f(System.Environment.NewLine, "Name", elem.ToString()));
            }
            if (-1 != name.IndexOfAny(new char[] { '.', '-', '=', '#', '@', '!', ':', ';' }))
            {
                throw new GenUIConfigurationException("Attribute 'Name' can't contains of any character: '.-=:;#@!'{0}{1}".f(System.Environment.NewLine, elem.ToString()));
            }
            // With a root named Main, a child Orders and a grandchild New, the IDs become Main,
            // Main_Orders and Main_Orders_New.
            if (parent == null) item.ID = name;
            else item.ID = parent.ID + "_" + name;
            item.Name = name;
            item.Caption = elem.Attribute("Caption").SafeValue("");
            item.Description = elem.Attribute("Description").SafeValue("");
            item.Type = elem.Attribute("Type").SafeValue("");
            item.ExtraData = elem.Attribute("ExtraData").SafeValue("");
            item.Image = elem.Attribute("Image").SafeValue("");
            foreach (XElement child in elem.Elements("Item"))
            {
                item.Items.Add(parseElement(child, item));
            }
            return item;
        }
    }
}
