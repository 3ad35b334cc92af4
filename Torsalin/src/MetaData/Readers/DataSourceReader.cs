/*
 * Parses a DataSource XML element into a data definition. The result is either a literal value,
 * when a Value attribute is present, or a source description of one of four kinds chosen by
 * SourceType. Literal values are converted to the type in the node's Type attribute or, failing
 * that, to the property type passed in. Parameters of RC sources and data sources inside
 * ClientContext filters are read by calling GetDataSource again, so definitions can nest to any
 * depth. These nested calls pass no property type.
 */
using Torsalin.Common.Extensions;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Interfaces;
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Torsalin.Common.Querying.Filters;
using System.Globalization;

namespace Torsalin.MetaData.Readers
{
	public static class DataSourceReader
	{
		/// <summary>
		/// Returns null for a null node. Every exception raised while parsing, including those from
		/// nested sources, is rethrown as a configuration exception carrying the node's XML and the
		/// inner message. A nested failure therefore includes the text of each enclosing node.
		/// </summary>
		public static IDataDefinition GetDataSource(XElement dsNode, Type typeOfDodObject, Type typeOfDodProperty)
		{
            if (dsNode == null) return null;
            try
            {
                //DataValueDefinition name attribute is 'Value'
                var dataValueNode = dsNode.Attribute("Value");
                // A Value attribute takes priority, and SourceType, DOD and the other source
                // attributes are then ignored.
                if (dataValueNode != null)
                {
                    var dataValue = new DataValueDefinition();
                    var strValue = dataValueNode.Value;
                    var strReturnType = dsNode.Attribute("Type").SafeValue();
                    //если в DataSource указан принудительно его тип, так и назначить
                    //иначе использовать Туре тип ДоДа
                    Type returnType;
                    if (!string.IsNullOrWhiteSpace(strReturnType))
                    {
                        // The Type attribute must be a name Type.GetType can resolve, such as
                        // "System.Int32", and it overrides the property type.
                        returnType = Type.GetType(strReturnType);
                    }
                    else if (typeOfDodProperty != null)
                    {
                        returnType = typeOfDodProperty;
                    }
                    else
                    {
                        throw new GenUIConfigurationException("Attribiute 'Type' is empty and parent type is unknown.");
                    }
                    // ReturnType records the full name of the declared type before any unwrapping.
                    // The conversion below uses the type returned by GetOriginalFromNullable.
                    dataValue.ReturnType = returnType.FullName;
                    //если тип Nullable - преобразуем
                    Type convertedType = returnType.GetOriginalFromNullable();

                    if (convertedType.Equals(typeof(DateTime)))
                    {
                        DateTime resultDate = default(DateTime);
                        try
                        {
                            // Only two text lengths are accepted: 8 characters read as yyyyMMdd,
                            // or 15 read as yyyyMMdd-HHmmss with a dash before the time. Any other
                            // length, or text that does not match, ends in the exception below.
                            // Parsing uses the invariant culture.
                            if (strValue.Length == 8)
                            {
                                resultDate = DateTime.ParseExact(strValue, "yyyyMMdd", CultureInfo.InvariantCulture);
                            }
                            else if (strValue.Length == 15)
                            {
                                resultDate = DateTime.ParseExact(strValue, "yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                throw new GenUIConfigurationException("Lenth of value should be equls 8 or 15.");
                            }
                        }
                        catch (Exception exc)
                        {
                            throw new GenUIConfigurationException("Value '{1}' is incorrect. Format 'yyyyMMdd' or 'yyyyMMdd-HHmmss' is expected.".f(System.Environment.NewLine, strValue), exc);
                        }
                        dataValue.Value = resultDate;
                    }
                    else
                    {
                        //если тип дёрганный - то упадёт
                        object convertedValue = null;
                        try
                        {
                            // The literal text "null" leaves the value null instead of being
                            // converted. Everything else goes through Convert.ChangeType with the
                            // invariant culture, so for a Double type "1.5" is read with a dot as
                            // the separator.
                            if (strValue != "null")
                                convertedValue = Convert.ChangeType(strValue, convertedType, CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex)
                        {
                            throw new GenUIConfigurationException(ex.Message);
                        }
                        dataValue.Value = convertedValue;
                    }
                    return dataValue;
                }

                string sourceType = dsNode.Attribute("SourceType").SafeValue();
                string dodName = dsNode.Attribute("DOD").SafeValue();

                // Without SourceType, a DOD attribute selects ClientContext and its absence
                // selects Type.
                if (string.IsNullOrWhiteSpace(sourceType))
                {
                    if (string.IsNullOrWhiteSpace(dodName))
                    {
                        sourceType = "Type";
                    }
                    else
                    {
                        sourceType = "ClientContext";
                    }
                }

                var result = new DataSourceDefinition();
                // Case labels must match exactly, so "this" must be lowercase, and "rc" or any
                // other variant falls to the default and is rejected.
                switch (sourceType)
                {
                    case "Type":
                        {
                            result.SourceType = DataSourceDefinition.SourceTypeEnum.Type;
                            result.Type = getObligatoryAttribute(dsNode, "Type");
                            string property = dsNode.Attribute("Property").SafeValue("");
                            string method = dsNode.Attribute("Method").SafeValue("");
                            // If both Property and Method are given, Property wins and Method is
                            // ignored.
                            if (!string.IsNullOrWhiteSpace(property))
                            {
                                result.Property = property;
                            }
                            else if (!string.IsNullOrWhiteSpace(method))
                            {
                                result.Method = method;
                            }
                            else
                            {
                                throw new GenUIConfigurationException("Attribute 'Property' or 'Method' is expected.");
                            }
                            break;
                        }
                    case "RC":
                        {
                            result.SourceType = DataSourceDefinition.SourceTypeEnum.RC;
                            result.Type = getObligatoryAttribute(dsNode, "Type");
                            result.Method = getObligatoryAttribute(dsNode, "Method");
                            // A missing Parameters element gives an empty list, and the object
                            // type is passed on to each parameter.
                            result.Parameters.AddRange(GetParameters(dsNode.Element("Parameters"), typeOfDodObject));
                            break;
                        }
                    case "ClientContext":
                        {
                            result.SourceType = DataSourceDefinition.SourceTypeEnum.ClientContext;
                            result.DodName = getObligatoryAttribute(dsNode, "DOD");
                            result.Property = dsNode.Attribute("Property").SafeValue("");
                            // Property and Type are optional here and default to empty strings.
                            result.ReturnType = dsNode.Attribute("Type").SafeValue("");
                            var filtersNode = dsNode.Element("Filters");
                            if (filtersNode != null)
                            {
                                foreach (var filterNode in filtersNode.Elements("Filter"))
                                {
                                    result.Filters.Add(getFilter(filterNode, typeOfDodObject));
                                }
                            }
                            break;
                        }
                    case "this":
                        {
                            result.SourceType = DataSourceDefinition.SourceTypeEnum.This;
                            result.Property = getObligatoryAttribute(dsNode, "Property");
                            result.ReturnType = dsNode.Attribute("Type").SafeValue("");
                            break;
                        }
                    default:
                        throw new GenUIConfigurationException("Attribute 'SourceType' has invalid value.");
                }
                return result;
            }
            catch (Exception exc)
            {
                throw new GenUIConfigurationException("GetDataSource problem {0} :: {1}".f(dsNode.ToString(), exc.Message));
            }
		}

        /// <summary>
        /// Returns list of parameters of method for DataProvider
        /// </summary>
        /// <param name="paramsNode">XML element contains 'Parameters' element</param>
        /// <returns>List of parameters of method</returns>
       
        public static List<IDataDefinition> GetParameters(XElement paramsNode, Type typeOfCurrentObject)
        {
            // Each DataSource child becomes one parameter, in document order. No property type is
            // passed, so a literal parameter must carry its own Type attribute or parsing fails.
            List<IDataDefinition> result = new List<IDataDefinition>();

            if (paramsNode !=null)
            {
                foreach (var p in paramsNode.Elements("DataSource"))
                {
                    result.Add(DataSourceReader.GetDataSource(p, typeOfCurrentObject, null));
                }
            }
            return result;
        }

       

        /// <summary>
        /// Возвращает значение атрибута, если атрибута нет - отваливается
        /// </summary>
        /// <param name="dsNode">Элемент XML с атрибутом</param>
        /// <param name="atrName">Имя атрибута</param>
        /// <returns>Значение атрибута</returns>
        private static string getObligatoryAttribute(XElement dsNode, string atrName)
        {
            string atr = dsNode.Attribute(atrName).SafeValue();
            // An attribute counts as missing only when SafeValue yields null, so an empty
            // attribute value passes this check.
            if (atr == null)
            {
                throw new GenUIConfigurationException("Attribute '" + atrName + "' is expected.");
            }
            return atr;
        }

        private static DataSourceFilterDefinition getFilter(XElement filterNode, Type typeOfCurrentObject)
        {
            string prop = getObligatoryAttribute(filterNode, "Property");
            string condition = getObligatoryAttribute(filterNode, "Condition");

            // Enum.Parse is case-sensitive here and throws for any text that is not a
            // FilterCondition member name or number.
            FilterCondition condVal = (FilterCondition)Enum.Parse(typeof(FilterCondition), condition);

            DataSourceFilterDefinition result = new DataSourceFilterDefinition
            {
                Condition = condVal,
                Property = prop
            };

            // Filter data sources get no object or property type, so a literal value inside a
            // filter needs its own Type attribute.
            foreach (var s in filterNode.Elements("DataSource"))
            {
                result.DataSources.Add(DataSourceReader.GetDataSource(s, null ,null));
            }

            return result;
        }
	}
}
