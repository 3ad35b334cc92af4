/*
 * Turns the Rule children of a Rules XML element into typed rule objects, and merges two rule
 * lists so that entries of one override entries of the other with the same runtime type.
 * GetRuleList reads each rule's Name attribute to pick a private parse method, and each parse
 * method builds the rule for the DOD property's Type and copies its attributes onto it. The view
 * and visualizer readers then use MergeRules to layer more specific rules over inherited ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torsalin.MetaData.Configuration.DOD.Rules;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Interfaces;
using Torsalin.Common.Extensions;
using System.Xml.Linq;

namespace Torsalin.MetaData.Readers
{
	internal class RulesReader
	{
		#region const section

		private const string CONST_NAME = "Name";
		private const string CONST_INIT = "Init";
		private const string CONST_SERVICE = "Service";
		private const string CONST_VALUE = "Value";

		#endregion

		private bool checkRule(IRule rul)
		{
			if (rul.GetType().Equals(typeof(RangeRule)))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Разбор элемента и делает список Rule для свойства DOD. В результирующем списке правила объекта будут наследоваться.
		/// В состав propNode должен входить элемент Rules.
		/// </summary>
		/// <param name="propNode">Елемент свойства, или содержащий элемент Rules</param>
		/// <param name="dodProp">Свойство DOD</param>
		/// <returns>Список Rule</returns>
		public List<IRule> GetRuleList(XElement propNode, ref ObjectDefinitionProperty dodProp)
		{
			List<IRule> result = new List<IRule> { };

			if (propNode == null)
			{
				return result;
			}

			XElement rulesElement;

			// Accepts either the Rules element itself or its parent, so callers may pass
			// propertyElem.Element("Rules") (possibly null, handled above) or the whole property
			// element.
			if (propNode.Name == "Rules")
			{
				rulesElement = propNode;
			}
			else
			{
				rulesElement = propNode.Element("Rules");
			}
			
			if (rulesElement == null)
			{
				return result;
			}

			foreach (XElement ruleElement in rulesElement.Elements("Rule"))
			{
				try
				{
					// Names other than the five cases below fall into default and are skipped, so
					// a misspelled rule name yields neither a rule nor an error.
					string ruleType = ruleElement.Attribute(CONST_NAME).SafeValue<string>();

					switch (ruleType)
					{
						case "Range":
							// Only dodProp.Type is read; it goes to every rule constructor as the
							// type the rule checks.
							result.Add(parseRangeRule(ruleElement, dodProp.Type));
							break;
						case "Length":
							result.Add(parseLengthRule(ruleElement, dodProp.Type));
							break;
						case "Format":
							result.Add(parseFormatRule(ruleElement, dodProp.Type));
							break;
						case "Required":
							result.Add(parseRequiredRule(ruleElement, dodProp.Type));
							break;
						case "Type":
							result.Add(parseTypeRule(ruleElement, dodProp.Type));
							break;
						default:
							break;
					}
				}
				catch (Exception exp)
				{
					// One bad rule aborts the whole list, rethrown with that rule's XML and the
					// original message, e.g. "Rule parse error :: <Rule Name="Range" MinValue="x"
					// /> :: ...".
					throw new GenUIConfigurationException(string.Format("Rule parse error :: {0} :: {1}", ruleElement.ToString(), exp.Message));
				}
			}

			return result;
		}

		/// <summary>
		/// Метод осуществляет слияние списка правил свойств DOD и правил свойств визуализатора. Результат содержит в себе
		/// объединеннный список. Правила свойств визуализатора замещают одноименные в списке правил DOD.
		/// </summary>
		/// <param name="newRules">Список правил свойств визуализатора</param>
		/// <param name="oldRules">Список правил свойства DOD</param>
		/// <returns>Объединенный список</returns>
		public IList<IRule> MergeRules(IList<IRule> newRules, IList<IRule> oldRules)
		{
			List<IRule> result = new List<IRule>();

			// Matching is by runtime type, not by name: new [Range A] over old [Range B, Length C]
			// yields [Range A, Length C]. Only the first old rule of that type is dropped per new
			// rule, so a second old Range rule would remain.
			foreach (IRule newRule in newRules)
			{
				IRule oldRule = oldRules.FirstOrDefault(x => x.GetType() == newRule.GetType());
				if (oldRule != null)
				{
					// This removes from the list object passed in, so after the call the caller's
					// oldRules no longer holds the replaced entries.
					oldRules.Remove(oldRule);
				}
				result.Add(newRule);
			}

			// Surviving inherited rules follow all new rules, each group keeping its own order.
			result.AddRange(oldRules);

			return result;
		}

		private RangeRule parseRangeRule(XElement node, Type checkType)
		{
			return new RangeRule(checkType)
			{
				MinValue = node.Attribute("MinValue").SafeValue<decimal>(),
				MaxValue = node.Attribute("MaxValue").SafeValue<decimal>(),
				Precision = node.Attribute("Precision").SafeValue<int>(),
				Message = node.Attribute("Message").SafeValue(),
			};
		}

		private LengthRule parseLengthRule(XElement node, Type checkType)
		{
			return new LengthRule(checkType)
			{
				MinLength = node.Attribute("MinLength").SafeValue<int>(),
				MaxLength = node.Attribute("MaxLength").SafeValue<int>(),
				Message = node.Attribute("Message").SafeValue(),
			};
		}

		private FormatRule parseFormatRule(XElement node, Type checkType)
		{
			return new FormatRule(checkType)
			{
				Mask = node.Attribute("Mask").SafeValue(),
				Message = node.Attribute("Message").SafeValue(),
			};
		}

		private RequiredRule parseRequiredRule(XElement node, Type checkType)
		{
			return new RequiredRule(checkType)
			{
				Message = node.Attribute("Message").SafeValue(),
			};
		}

		private TypeRule parseTypeRule(XElement node, Type checkType)
		{
			return new TypeRule(checkType)
			{
				Value = node.Attribute(CONST_VALUE).SafeValue(),
				Message = node.Attribute("Message").SafeValue(),
			};
		}
	}
}
