/*
 * Reads a card definition from XML. It resolves the named DOD through the configuration manager,
 * then parses the card's items against that DOD's view.
 */
using System;
using Torsalin.MetaData.Configuration.Card;
using Torsalin.MetaData.Interfaces;
using Torsalin.ReferenceCollector;
using System.Xml.Linq;
using Torsalin.Common.Extensions;
using System.Collections.Generic;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Helpers;
using Torsalin.Exceptions;

namespace Torsalin.MetaData.Readers
{
	public class CardReader : IConfigurationReader
	{
        public IConfiguration Get(XElement elem)
        {
            CardDefinition result = new CardDefinition();

          
            result.Name = PropertyHelper.GetObligatoryAttribute(elem, "Name");
            result.Dod = RC.Get<IGenUIConfigurationManager>().GetDOD(PropertyHelper.GetObligatoryAttribute(elem, "Dod"));
            // When there is no Caption attribute, the DOD's NativeName is used instead.
            result.Caption = elem.Attribute("Caption").SafeValue() ?? result.Dod.NativeName;
            try
            {
                var viewDef = RC.Get<IGenUIConfigurationManager>().GetDODView(result.Dod.Name);
                // An Items element is used before a Columns element; if neither exists, the parser
                // gets null and returns no items. Any failure here, including the view lookup, is
                // rethrown wrapped, with the original kept as the inner exception.
                var items = ConfigItemReader.ParseConfigItemSection(elem.Element("Items") ?? elem.Element("Columns"), viewDef);
                result.Items.AddRange(items);
            }
            catch(Exception exc)
            {
                throw new TorsalinException("Error while getting grid configuration items", exc);
            }
            return result;
        }

       
    }
}
