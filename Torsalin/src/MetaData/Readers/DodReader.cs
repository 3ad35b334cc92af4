/*
 * Builds an ObjectDefinition from one DOD XML element by running five filler stages in a fixed
 * order: the root attributes, then the Properties, Validators, Methods and Triggers child
 * sections. The common attributes must come first, because looking up properties and parsing
 * default rules both need the CLR type resolved from the Type attribute. Each filler appends to
 * the one definition passed by ref. Any failure inside a stage is rethrown as a
 * GenUIConfigurationException that names the stage. The result is accepted only if at least one
 * property is marked as primary key. Required attributes of nested items go through getAt, which
 * rejects blank values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.Common.Extensions;

namespace Torsalin.MetaData.Readers
{
    public class DodReader
    {
        /// <summary>
        /// These attribute names are shared across element kinds: Name is read from the root,
        /// property, validator, method, trigger and parameter elements, and Type from the root,
        /// validator, method and trigger elements.
        /// </summary>
        private const string CONST_NAME = "Name";
        private const string CONST_TYPE = "Type";
        private const string CONST_NATIVENAME = "NativeName";
        private const string CONST_DESCRIPTION = "Description";

        /// <summary>
        /// Each stage is guarded separately, so the error message tells which section failed. Only
        /// the caught exception's message is carried into the new exception, not the exception
        /// object itself.
        /// </summary>
        public ObjectDefinition ReadDod(XElement node)
        {
            var retObj = new ObjectDefinition();

            //поля DOD
            try
            {
                fillCommonParams(node, ref retObj);
            }
            catch (Exception ex)
            {
                throw new GenUIConfigurationException(String.Format("DOD Common properties parser error :: {0}", ex.Message));
            }
            try
            {
                // This stage must run after the common stage, because it relies on retObj.Type
                // being set: GetProperty and ParseDefaultRule both read it.
                fillProperties(node, ref retObj);
            }
            catch (Exception ex)
            {
                throw new GenUIConfigurationException("DOD Properties parser error:{0}{1}".f(System.Environment.NewLine, ex.Message));
            }
            try
            {
                fillValidators(node, ref retObj);
            }
            catch (Exception ex)
            {
                throw new GenUIConfigurationException(String.Format("DOD Validators parser error :: {0}", ex.Message));
            }
            try 
            {
                fillMethods(node, ref retObj);
            }
            catch (Exception ex) 
            {
                throw new GenUIConfigurationException(String.Format("DOD Methods parser error :: {0}", ex.Message));
            }
            
            try
            {
                fillTriggers(node, ref retObj);        
            }
            catch (Exception ex)
            {
                throw new GenUIConfigurationException(String.Format("DOD Triggers parser error :: {0}", ex.Message));
            }

            // At least one property must have PrimaryKey set to true. Several keys are accepted,
            // because only a count of zero is rejected.
            if (retObj.Properties.Count(x => x.PrimaryKey) == 0)
            {
                throw new GenUIConfigurationException("В конфигурации не указан первичный ключ!");
            }

            return retObj;
        }

        /// <summary>
        /// Walks every attribute of the root element in document order. Unrecognized names are
        /// logged at debug level and ignored rather than rejected. A missing Name, NativeName or
        /// Description simply leaves that field unassigned.
        /// </summary>
        private void fillCommonParams(XElement dodNode, ref ObjectDefinition retObj)
        {

            foreach (var attr in dodNode.Attributes())
            {
                var nameStr = attr.Name.ToString();

                switch (nameStr)
                {
                    case CONST_NAME:
                        retObj.Name = attr.Value;
                        break;
                    case CONST_TYPE:
                        Exception exType = null;
                        try
                        {
                            // Type.GetType returns null for a name it cannot resolve and throws
                            // for malformed names or load failures. Both outcomes end in the null
                            // check below, and a caught exception is attached as the inner
                            // exception. Types outside the calling assembly and mscorlib need an
                            // assembly-qualified name, such as "MyNs.Order, MyAssembly".
                            retObj.Type = Type.GetType(attr.Value);
                        }
                        catch (Exception ex)
                        {
                            exType = ex;
                        }

                        if (retObj.Type == null)
                        {
                            if (exType != null)
                                throw new GenUIConfigurationException(String.Format("Ошибка получения типа. Отсутствует сборка, или класс в сборке для типа {0}\n ", attr.Value), exType);
                            else
                                throw new GenUIConfigurationException(String.Format("Отсутствует сборка, или класс в сборке для типа {0}\n ", attr.Value));
                        }
                        break;
                    case CONST_NATIVENAME:
                        retObj.NativeName = attr.Value;
                        break;
                    case CONST_DESCRIPTION:
                        retObj.Description = attr.Value;
                        break;
                    default:
                        Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Debug("Attribute {0} not recognized :: {1}", attr.Name.ToString(), attr.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Creates one ObjectDefinitionProperty for each Property child, in document order; a
        /// missing Properties element adds nothing. Each entry must name a public property of
        /// dod.Type, and that property's CLR type becomes the entry's Type.
        /// </summary>
        private void fillProperties(XElement dodNode, ref ObjectDefinition dod)
        {
            var nodeProperties = dodNode.Element("Properties");
            if (nodeProperties == null) return;

            // Both parsers are created once and reused for every property in the loop.
            var rulesReader = new RulesReader();
            var defaultRuleParser = new DefaultRuleParser();

            foreach (var item in nodeProperties.Elements("Property"))
            {
                ObjectDefinitionProperty retP = new ObjectDefinitionProperty();

                // PrimaryKey
                retP.PrimaryKey = item.Attribute("PrimaryKey").SafeValue<bool>(false);

                // NativeName
                retP.NativeName = item.Attribute(CONST_NATIVENAME).SafeValue("");

                // Description
                retP.Description = item.Attribute(CONST_DESCRIPTION).SafeValue("");

                // SourceFor
                retP.SourceFor = item.Attribute("SourceFor").SafeValue("");

                // Name
                var propName = item.Attribute(CONST_NAME).SafeValue("");
                if (string.IsNullOrWhiteSpace(propName))
                {
                    throw new GenUIConfigurationException("Attribute Name is expected{0}Element:{1}".f(System.Environment.NewLine, item.ToString()));
                }

                var propInfo = (PropertyInfo)null;
                try
                {
                    // GetProperty throws AmbiguousMatchException when more than one public
                    // property has this name, for example one hidden with new in a derived class.
                    // That case is reported as not found, together with the exception text.
                    propInfo = dod.Type.GetProperty(propName);
                }
                catch (Exception ex)
                {
                    throw new GenUIConfigurationException("Свойство '{1}' не найдено{0}{2}{0}{3}".f(System.Environment.NewLine, propName, item.ToString(), ex.Message));
                }
                // The name match is case-sensitive, so Name="id" does not find a property named Id
                // and fails here.
                if (propInfo == null)
                {
                    throw new GenUIConfigurationException("Свойство '{1}' не найдено{0}{2}".f(System.Environment.NewLine, propName, item.ToString()));
                }

                retP.Type = propInfo.PropertyType;
                retP.Name = propName;

                try
                {
                    // The default rule is parsed against both the property type and the owning
                    // type. GetRuleList gets retP by ref only after its Type and Name are set, so
                    // it can use both.
                    retP.DefaultRule = defaultRuleParser.ParseDefaultRule(item, retP.Type, dod.Type);
                    retP.Rules.AddRange(rulesReader.GetRuleList(item, ref retP));
                }
                catch (Exception e)
                {
                    throw new GenUIConfigurationException(string.Format("One or more rules is setted incorrectly.{0}{1}{0}{2}", System.Environment.NewLine, item.ToString(), e.Message));
                }

                dod.Properties.Add(retP);
            }
        }

        /// <summary>
        /// All Validator children are read first and all ExpressionValidator children second. As a
        /// result, every simple validator comes before every expression validator in
        /// dod.Validators, whatever their order in the XML.
        /// </summary>
        private void fillValidators(XElement dodNode, ref ObjectDefinition dod)
        {
            var validatorsNode = dodNode.Element("Validators");
            if (validatorsNode == null) return;

            //конфигурация стандартных валидаторов
            foreach (var itemNode in validatorsNode.Elements("Validator"))
            {
                //элементы описания простых валидаторов
                ValidatorDefinition retV = new ValidatorDefinition(getAt(itemNode, CONST_NAME), false, getAt(itemNode, CONST_TYPE));

                // ListValidator для обычных валидаторов
                var listValidatorStr = itemNode.Attribute("ListValidator").SafeValue();
                // bool.Parse accepts True or False in any letter case. A value such as 1 or yes
                // throws and surfaces as a Validators parser error.
                if (!String.IsNullOrEmpty(listValidatorStr))
                    retV.ListValidator = bool.Parse(listValidatorStr);


                var nodeParameters = itemNode.Elements("Parameters");
                if (nodeParameters != null)
                {
                    foreach (var itemParam in nodeParameters.Elements("Parameter"))
                    {
                        // Passing itemNode as the error node makes a missing parameter Name or
                        // Value report the whole validator element instead of the bare Parameter.
                        // Methods and triggers below do the same with their own elements.
                        retV.Parameters.Add(getAt(itemParam, CONST_NAME, itemNode), getAt(itemParam, "Value", itemNode));
                    }
                }

                dod.Validators.Add(retV);
            }

            //конфигурация выражений валидатора 
            foreach (var itemNode in validatorsNode.Elements("ExpressionValidator"))
            {
                string stExpressionValue = null;
                // Only the first Expression child is used. Without one, the validator gets a null
                // expression, while Name and Message stay required through getAt.
                var xeX = itemNode.Elements("Expression").FirstOrDefault();
                if (xeX != null)
                    stExpressionValue = xeX.Value;

                // MessageParameters is optional and is passed through as read.
                string messageParameters = itemNode.Attribute("MessageParameters").SafeValue();

                var retV = new ExpressionValidatorDefinition(getAt(itemNode, CONST_NAME), false, stExpressionValue, getAt(itemNode, "Message"), messageParameters);

                // ListValidator для специальных валидаторов
                var listValidatorStr = itemNode.Attribute("ListValidator").SafeValue();
                if (!String.IsNullOrEmpty(listValidatorStr))
                    retV.ListValidator = bool.Parse(listValidatorStr);

                dod.Validators.Add(retV);
            }
        }

        /// <summary>
        /// Each Method needs a non-blank Name and Type. Its Parameter children become name and
        /// value pairs, added in document order.
        /// </summary>
        private void fillMethods(XElement dodNode, ref ObjectDefinition dod)
        {
            var nodeMethods = dodNode.Element("Methods");
            if (nodeMethods == null) return;

            foreach (var itemMethods in nodeMethods.Elements("Method"))
            {
                //имя метода
                var retM = new MethodDefinition(getAt(itemMethods, CONST_NAME), getAt(itemMethods, CONST_TYPE));
                var nodeParameters = itemMethods.Elements("Parameters");
                if (nodeParameters != null)
                {
                    foreach (var itemParam in nodeParameters.Elements("Parameter"))
                    {
                        retM.Parameters.Add(getAt(itemParam, CONST_NAME, itemMethods), getAt(itemParam, "Value", itemMethods));
                    }
                }

                dod.Methods.Add(retM);
            }
        }

        private void fillTriggers(XElement dodNode, ref ObjectDefinition dod)
        {
            var nodeTriggers = dodNode.Element("Triggers");
            if (nodeTriggers == null) return;
            foreach (var itemTs in nodeTriggers.Elements("Trigger"))
            {
                TriggerType tt;
                try
                {
                    // A missing TriggerType throws from getAt and is caught here too, so it
                    // reports as incorrect rather than expected. Enum.Parse is case-sensitive and
                    // also accepts numeric text: "2" yields a TriggerType even when no member has
                    // that value.
                    tt = (TriggerType)Enum.Parse(typeof(TriggerType), getAt(itemTs, "TriggerType"));
                }
                catch (Exception ex)
                {
                    throw new GenUIConfigurationException(string.Format("Attribute {0} is incorrect :: {1} :: {2}", "TriggerType", itemTs.ToString(), ex.Message));
                }

                // Name and Type are checked only after TriggerType has parsed successfully.
                var retTs = new TriggerDefinition(getAt(itemTs, CONST_NAME), getAt(itemTs, CONST_TYPE), tt);

                var nodeParameters = itemTs.Elements("Parameters");
                if (nodeParameters != null)
                {
                    foreach (var itemParam in nodeParameters.Elements("Parameter"))
                    {
                        retTs.Parameters.Add(getAt(itemParam, CONST_NAME, itemTs), getAt(itemParam, "Value", itemTs));
                    }
                }
                dod.Triggers.Add(retTs);
            }
        }

        /// <summary>
        /// Returns a required attribute value. A null, empty or whitespace-only result from
        /// SafeValue counts as missing. When errorNode is given, that element is printed in the
        /// message instead of the node being read.
        /// </summary>
        private string getAt(XElement node, string attrName, XElement errorNode = null)
        {
            var val = node.Attribute(attrName).SafeValue();
            if (string.IsNullOrWhiteSpace(val))
            {
                throw new GenUIConfigurationException(string.Format("Attribute {0} is expected :: {1}", attrName, (errorNode ?? node).ToString()));
            }

            return val;
        }
    }
}
