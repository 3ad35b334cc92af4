/*
 * Builds a GridDefinition from a grid XML element. It looks up the DOD and its view by the Dod
 * attribute through the configuration manager obtained from RC. Columns are parsed first, from
 * Items or Columns. UI filters come next, since they may borrow captions from those columns.
 * Actions come last; each starts from a client method declared on the view, from a built-in Add,
 * Edit or Delete default, or from its own attributes alone. Column and action errors are rewrapped
 * with context, while filter errors propagate as raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Torsalin.Common.Querying.Filters;
using Torsalin.Interfaces.Logging;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.Grid;
using Torsalin.MetaData.Configuration.UI;
using Torsalin.MetaData.Helpers;
using Torsalin.MetaData.Interfaces;
using Torsalin.ReferenceCollector;
using Torsalin.Common.Extensions;

namespace Torsalin.MetaData.Readers
{
    public class GridReader : IConfigurationReader
    {
        public IConfiguration Get(XElement elem)
        {
            var dodName = elem.Attribute("Dod").SafeValue();

            // The same dodName is used for both GetDOD and GetDODView, so the grid's definition
            // and view are looked up under one name.
            var dod = RC.Get<IGenUIConfigurationManager>().GetDOD(dodName);
            var dodView = RC.Get<IGenUIConfigurationManager>().GetDODView(dodName);
            var dataSourceNode = elem.Element("DataSource");
            // Without a DataSource element, the grid gets a ClientContext source for its DOD.
            // Otherwise the parsed source is cast with as, which yields null if the reader returns
            // some other type.
            var dataSource = dataSourceNode == null ? new DataSourceDefinition { SourceType = DataSourceDefinition.SourceTypeEnum.ClientContext, DodName = dodName } : (DataSourceReader.GetDataSource(dataSourceNode, dod.Type, null) as DataSourceDefinition);

            // NativeName is passed dod.NativeName as the fallback for SafeValue. ClientContext is
            // taken from the view, not from the grid element.
            var retGriDef = new GridDefinition
                            {
                                ReadOnly = elem.Attribute("ReadOnly").SafeValue<bool>(false),
                                Name = elem.Attribute("Name").SafeValue(),
                                EditCard = elem.Attribute("EditCard").SafeValue(),
                                NativeName = elem.Attribute("NativeName").SafeValue(dod.NativeName),
                                ClientContext = dodView.ClientContext,
                                Dod = dod,
                                DataSource = dataSource
                            };

            try
            {
                // An Items element takes precedence; Columns is read only when there is no Items
                // element.
                var columns = ConfigItemReader.ParseConfigItemSection(elem.Element("Items") ?? elem.Element("Columns"), dodView);
                retGriDef.Columns.AddRange(columns);
            }
            catch (Exception e)
            {
                throw new GenUIConfigurationException("Grid Columns parser error:{0}{1}".f(System.Environment.NewLine, e.Message));
            }

            // Filters are read only after the columns have been added, because the caption lookup
            // falls back to retGriDef.Columns.
            retGriDef.UIFilters.AddRange(readFilters(elem.Element("UIFilters"), dod, dodView, retGriDef));
            retGriDef.Actions.AddRange(readActions(elem.Element("Actions"), dodView));

            return retGriDef;
        }

        /// <summary>
        /// Returns an empty list when no UIFilters element is present; otherwise it builds one
        /// filter for each UIFilter child.
        /// </summary>
        private List<UIFilterDefinition> readFilters(XElement node, ObjectDefinition dod, ViewDefinition dodView, GridDefinition grid)
        {
            var retFilters = new List<UIFilterDefinition>();
            if (node != null)
            {
                foreach (var wItem in node.Elements("UIFilter"))
                {
                    var propertyName = getObligatoryAttribute(wItem, "Property");

                    string capt = wItem.Attribute("Caption").SafeValue();

                    // The caption fallback chain runs: explicit Caption, else the caption of the
                    // first column whose Name equals the property, else the view property's
                    // Caption, else the DOD property's NativeName. For example, Property="Amount"
                    // with no Caption and a column Amount captioned "Sum" gives "Sum".
                    if (capt == null)
                    {
                        capt = grid.Columns.Where(g => g.Name == propertyName).Select(g => g.Caption).FirstOrDefault()
                            ?? (dodView.GetPropertyByName(propertyName, true).Caption) 
                            ?? grid.Dod.GetPropertyByName(propertyName, true).NativeName;
                    }

                    string filterCaption = capt;

                    ObjectDefinitionProperty propertyDOD = dod.GetPropertyByName(propertyName, true);
                    ViewDefinitionProperty propertyUI = dodView.GetPropertyByName(propertyName, true);

                    // Condition must spell a FilterCondition member exactly, since Enum.Parse here
                    // is case-sensitive.
                    object filterConditionEnum = Enum.Parse(typeof(FilterCondition), wItem.Attribute("Condition").Value);

                    // The default visualizer is the view property's first one aimed at Grid or All
                    // consumers. A Visualizer child replaces it, but that child is still parsed
                    // with the default's Rules.
                    var vis = propertyUI.Visualizers.Where(v => v.Consumer == ConfigurationConsumerType.Grid || v.Consumer == ConfigurationConsumerType.All).FirstOrDefault();
                    var xevis = wItem.Element("Visualizer");
                    var itemVisualizer = xevis != null ? VisualizerReader.ParseVisualizer(xevis, dod, propertyDOD, vis.Rules) : vis;
                    // Width is optional: "120" becomes 120, and text that is not an integer makes
                    // Convert.ToInt32 throw FormatException.
                    var width = wItem.Attribute("Width").SafeValue();
                    var retFilter = new UIFilterDefinition
                    {
                        Caption = filterCaption,
                        Property = propertyName,
                        Condition = ((FilterCondition)filterConditionEnum),
                        Visualizer = itemVisualizer,
                        Width = width == null ? null : (int?)Convert.ToInt32(width)
                    };

                    // Every DataSource child is added, each typed by both the DOD type and the
                    // view property's type.
                    foreach (var filterDs in wItem.Elements("DataSource"))
                    {
                        retFilter.DataSources.Add(DataSourceReader.GetDataSource(filterDs, dod.Type, propertyUI.Type));
                    }

                    retFilters.Add(retFilter);
                }
            }
            return retFilters;
        }

        /// <summary>
        /// An action either refines a client method of the view with the same Name, or uses a
        /// built-in default for Add, Edit or Delete. Any other name must be defined entirely by its
        /// own attributes. Any failure is rethrown with the action's XML.
        /// </summary>
        private List<IClientMethod> readActions(XElement node, ViewDefinition view)
        {
            var actions = new List<IClientMethod>();
            if (node == null) return actions;

            foreach (var actionNode in node.Elements("Action"))
            {
                try
                {
                    var actionName = actionNode.GetObligatoryAttribute("Name");

                    var viewAction = view.ClientMethods.Where(m => m.Name == actionName).FirstOrDefault();
                    if (viewAction == null)
                    {
                        // These defaults are used only when the view declares no method of that
                        // name. They set ItemsCount to None, One and Many respectively, and leave
                        // Name, Service and Method empty.
                        switch (actionName)
                        {
                            case "Add":
                                viewAction = new ClientMethod { Caption = "Добавить", ItemsCount = ItemsCountEnum.None };
                                break;
                            case "Edit":
                                viewAction = new ClientMethod { Caption = "Редактировать", ItemsCount = ItemsCountEnum.One };
                                break;
                            case "Delete":
                                viewAction = new ClientMethod { Caption = "Удалить", ItemsCount = ItemsCountEnum.Many };
                                break;
                        }
                    }

                    // Without a base method, Caption, Type and ExtraData are required and
                    // ItemsCount starts at All. With a base, each attribute that is present
                    // overrides the base value, while Service, Method and ItemsCount are copied
                    // from it. For example, Edit with only Caption="Change" gets caption Change
                    // and ItemsCount One.
                    ClientMethod action = viewAction == null ? new ClientMethod { Name = actionName, Caption = actionNode.GetObligatoryAttribute("Caption"), Icon = actionNode.Attribute("Icon").SafeValue(), Type = actionNode.GetObligatoryAttribute("Type"), ExtraData = actionNode.GetObligatoryAttribute("ExtraData"), ItemsCount = ItemsCountEnum.All } :
                        new ClientMethod
                        {
                            Name = actionName,
                            Caption = actionNode.Attribute("Caption").SafeValue(viewAction.Caption),
                            Icon = actionNode.Attribute("Icon").SafeValue(viewAction.Icon),
                            Service = viewAction.Service,
                            Method = viewAction.Method,
                            Type = actionNode.Attribute("Type").SafeValue(viewAction.Type),
                            ExtraData = actionNode.Attribute("ExtraData").SafeValue(viewAction.ExtraData),
                            ItemsCount = viewAction.ItemsCount,
                        };

                    if (viewAction == null)
                    {
                        // Custom actions must also give ItemsCount, which replaces the All
                        // default; for example, ItemsCount="One" gives ItemsCountEnum.One.
                        var itemsCount = actionNode.GetObligatoryAttribute("ItemsCount");
                        if (itemsCount != String.Empty)
                        {
                            action.ItemsCount = (ItemsCountEnum)Enum.Parse(typeof(ItemsCountEnum), itemsCount);
                        }
                    }

                    actions.Add(action);
                }
                catch (Exception ex)
                {
                    throw new GenUIConfigurationException("incorrect action:{0}{1}{0}{2}".f(System.Environment.NewLine, actionNode.ToString(), ex.Message));
                }
            }
            return actions;
        }

        /// <summary>
        /// Only a null result counts as missing here, so an empty attribute passes, unlike getAt in
        /// DodReader, which also rejects blank values.
        /// </summary>
        private string getObligatoryAttribute(XElement node, string name)
        {
            var a = node.Attribute(name).SafeValue();
            if (a == null)
                throw new GenUIConfigurationException("Obligatory attribute '" + name + "'expected");
            return a;
        }
    }
}
