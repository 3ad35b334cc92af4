/*
 * Builds a ViewDefinition from a DODView XML element on top of an already loaded DOD. For each
 * Property element it copies identity from the matching DOD property and takes caption,
 * description and flags from attributes. It merges view rules over DOD rules through RulesReader
 * and hands the merged list to VisualizerReader for each Visualizer child. Afterwards each
 * property whose visualizers leave some consumer kinds uncovered gets an InvisibleVisualizer for
 * exactly those kinds, and the ClientMethods element is read into the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Torsalin.ReferenceCollector;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.UI;
using Torsalin.MetaData.Interfaces;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Configuration.UI.Visualizers;
using Torsalin.MetaData.Helpers;
using Torsalin.Common.Extensions;

namespace Torsalin.MetaData.Readers
{
	public class ViewReader
	{
		#region const section

		private const string CONST_DOD = "Dod";
		private const string CONST_PROPERTIES = "Properties";
		private const string CONST_PROPERTY = "Property";
		private const string CONST_VISUALIZER = "Visualizer";
		private const string CONST_CAPTION = "Caption";
		private const string CONST_DESCRIPTION = "Description";
		private const string CONST_IS_PREFERRED = "IsPreferredForDisplay";
		private const string CONST_CLIENTCONTEXT = "ClientContext";

		#endregion

		RulesReader rulesReader = new RulesReader();

		/// <summary>
		/// Разбор элемента DODView и построение объекта ViewDefinition.
		/// </summary>
		/// <param name="vNode">Элемент DODView</param>
		/// <returns>Объект представления конфигурации элемента интерфейса</returns>
		public ViewDefinition GetConfiguration(XElement vNode)
		{

			ObjectDefinition dod;

			try
			{
				// A missing Dod attribute makes .Value throw inside this try, so it is reported
				// like any failed DOD lookup, with only the inner message.
				dod = RC.Get<IGenUIConfigurationManager>().GetDOD(vNode.Attribute("Dod").Value);
			}
			catch (Exception dodNotExistExp)
			{
				throw new GenUIConfigurationException(string.Format("UI configuration hasn't parent DOD configuration :: {0}", dodNotExistExp.Message));
			}

			XElement properties = vNode.Element("Properties");
			if (properties == null)
			{
				throw new GenUIConfigurationException(string.Format("UI configuration [{0}] hasn't Properties elements.", vNode.ToString()));
			}

			//Костыль для бд абонентов
			if (dod.Name == "Abonent")
				dod.Name = (dod.Name ?? "");

			ViewDefinition viewConfiguration = new ViewDefinition(dod.Name)
			{
				ClientContext = vNode.Attribute("ClientContext").SafeValue("")
			};

			foreach (XElement propertyElem in properties.Elements("Property"))
			{
				string propertyName = propertyElem.Attribute("Name").SafeValue("");

				if (string.IsNullOrWhiteSpace(propertyName))
				{
					throw new GenUIConfigurationException("Attribute Name is expected{0}Element:{1}".f(System.Environment.NewLine, propertyElem.ToString()));
				}

				ObjectDefinitionProperty dodProperty = dod.GetPropertyByName(propertyName, true);
				
				// Caption and Description are given the DOD property's NativeName and Description
				// as SafeValue defaults for when the attributes are absent.
				ViewDefinitionProperty promVisProperty = new ViewDefinitionProperty
				{
					Name = dodProperty.Name,
					Type = dodProperty.Type,
					PrimaryKey = dodProperty.PrimaryKey,
					Caption = propertyElem.Attribute("Caption").SafeValue(dodProperty.NativeName),
					Description = propertyElem.Attribute("Description").SafeValue(dodProperty.Description),
					IsPreferredForDisplay = propertyElem.Attribute("IsPreferredForDisplay").SafeValue(false),
					ReadOnly = propertyElem.Attribute("ReadOnly").SafeValue(false)
				};

				// View-level rules replace DOD rules of the same type, and the result is the
				// parent list that each visualizer merges its own rules over. dodProperty.Rules is
				// passed as the old list, so MergeRules removes the overridden entries from that
				// list.
				IList<IRule> mergedRules = rulesReader.MergeRules(rulesReader.GetRuleList(propertyElem.Element("Rules"), ref dodProperty), dodProperty.Rules);
				
				foreach (XElement visualizerElem in propertyElem.Elements("Visualizer"))
				{
					promVisProperty.Visualizers.Add(VisualizerReader.ParseVisualizer(visualizerElem, dod, dodProperty, mergedRules));
				}

				viewConfiguration.Properties.Add(promVisProperty);
			}

			// ParseVisualizer sets Consumer to Grid on every visualizer it returns, so the OR-ed
			// flags here are usually just Grid. The missing bits are the complement masked with
			// All: with no visualizers the combined value is 0 and the added InvisibleVisualizer
			// covers All; with only Grid covered it covers the rest of All. ToList finishes every
			// projection before ForEach adds to any Visualizers list, so no list is modified while
			// it is being read.
			viewConfiguration
				.Properties
				.Where(x => (сombineConsumers(x.Visualizers) & ConfigurationConsumerType.All) != ConfigurationConsumerType.All)
				.Select(x => new { Property = x, NeedVisualizer = ~(сombineConsumers(x.Visualizers) & ConfigurationConsumerType.All) })
				.ToList().ForEach(x => { x.Property.Visualizers.Add(new InvisibleVisualizer() { Consumer = x.NeedVisualizer & ConfigurationConsumerType.All }); });
			
			viewConfiguration.ClientMethods.AddRange(getClientMethods(vNode.Element("ClientMethods")));

			return viewConfiguration;
		}

		private ConfigurationConsumerType сombineConsumers(List<IVisualizer> visualizers)
		{
			// Starting from 0 means an empty visualizer list combines to no consumer at all.
			ConfigurationConsumerType result = (ConfigurationConsumerType)0;

			foreach (IVisualizer vis in visualizers)
			{
				result |= vis.Consumer;
			}

			return result;
		}

		/// <summary>
		/// Метод преобразует элемент ClientMethods.
		/// </summary>
		/// <param name="node">Элемент ClientMethods</param>
		/// <returns>Список объектов IClientMethod</returns>
		private List<IClientMethod> getClientMethods(XElement node)
		{
			// An absent ClientMethods element yields an empty list, so the AddRange in
			// GetConfiguration adds nothing.
			List<IClientMethod> result = new List<IClientMethod> { };

			if (node != null)
			{
				foreach (XElement method in node.Elements("ClientMethod"))
				{
					// Name is read through PropertyHelper.GetObligatoryAttribute and drives the
					// defaults below: Add, Edit and Delete get built-in Russian captions, and any
					// other name gets an empty caption.
					string name = PropertyHelper.GetObligatoryAttribute(method,"Name");
					ClientMethod vmi = new ClientMethod()
					{
						Name = name,
						Caption = method.Attribute("Caption").SafeValue((name == "Add" ? "Добавить" : (name == "Edit" ? "Редактировать" : (name == "Delete" ? "Удалить" : "")))),
						Icon = method.Attribute("Icon").SafeValue(),
						Service = method.Attribute("Service").SafeValue(),
						Method = method.Attribute("Method").SafeValue(),
						Type = method.Attribute("Type").SafeValue(),
						ExtraData = method.Attribute("ExtraData").SafeValue()
					};

					string itemsCountStr = method.Attribute("ItemsCount").SafeValue("");
					// An absent or empty ItemsCount takes a per-name default (Add 0, Edit 1,
					// Delete 4, anything else 100), cast straight to ItemsCountEnum.
					if (itemsCountStr.Length == 0)
					{
						vmi.ItemsCount = (ItemsCountEnum)(name == "Add" ? 0 : (name == "Edit" ? 1 : (name == "Delete" ? 4 : 100)));
					}
					else
					{
						// Enum.Parse here is case-sensitive and accepts a member name or a numeric
						// string; an unknown value throws ArgumentException, which this method
						// does not wrap.
						vmi.ItemsCount = (ItemsCountEnum)(Enum.Parse(typeof(ItemsCountEnum), itemsCountStr));
					}

					result.Add(vmi);
				}
			}
			return result;
		}
	}
}
