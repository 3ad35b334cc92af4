/*
 * Builds one visualizer from a Visualizer XML element, choosing the concrete class from the
 * lower-cased Name attribute and filling it from the element's attributes and children. A
 * DataSource child is parsed first so that the combo box and image branches can use it. After the
 * switch, every visualizer gets the Grid consumer, the raw DisplayMember text and a default rule.
 * Its rule list is its own rules merged over the parent rules. Any exception inside, including
 * configuration errors raised by the branches, is rewrapped with the element's XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.DOD.Rules;
using Torsalin.MetaData.Configuration.UI;
using Torsalin.MetaData.Configuration.UI.Visualizers;
using Torsalin.MetaData.Interfaces;
using Torsalin.ReferenceCollector;
using Torsalin.Common.Extensions;

namespace Torsalin.MetaData.Readers
{
	public class VisualizerReader
	{
		 /// <summary>
		 /// Разбор конфигурации Viasualizer'a
		 /// </summary>
		 /// <param name="visElem">Элемент Visualizer</param>
		public static IVisualizer ParseVisualizer(XElement visElem, ObjectDefinition dod, ObjectDefinitionProperty dodProp, IList<IRule> parentRules)
		{
			IVisualizer visualizer;

			try
			{
				RulesReader ruleParser = new RulesReader();

				IDataDefinition dataSource = null;
				if (visElem.Element("DataSource") != null)
				{
					dataSource = DataSourceReader.GetDataSource(visElem.Element("DataSource"), dod.Type, dodProp.Type);
				}

				// Lower-casing makes the match case-insensitive; a missing Name yields an
				// InvisibleVisualizer.
				switch (visElem.Attribute("Name").SafeValue("invisible").ToLower())
				{
					case "combobox":

						string loaclDod = visElem.Attribute("Dod").SafeValue("");

						// A combo box needs at least one source of entries: a DataSource child, an
						// Items child or a Dod attribute.
						if ((dataSource == null) && (string.IsNullOrWhiteSpace(loaclDod)) && (visElem.Element("Items") == null))
						{
							throw new GenUIConfigurationException("Visualiser Name='ComboBox' must have element 'DataSource' or element 'Items' or attribute 'Dod'");
						}

						// Items takes precedence: a static list is built and any DataSource or Dod
						// is ignored. An Item without Value gets "-1" and one without Name gets
						// "не задано".
						if (visElem.Element("Items") != null)
						{
							ComboBoxItemsVisualizer cb1 = new ComboBoxItemsVisualizer();
							foreach (XElement itm in visElem.Element("Items").Elements("Item"))
							{
								cb1.Items.Add(new ComboBoxItem(itm.Attribute("Value").SafeValue("-1"), itm.Attribute("Name").SafeValue("не задано")));
							}

							visualizer = cb1;
						}
						else
						{
							ComboBoxDataSourceVisualizer cb2 = new ComboBoxDataSourceVisualizer();
							
							if (!string.IsNullOrWhiteSpace(loaclDod))
							{
								cb2.Dod = loaclDod;
								
								// With Dod but no DataSource, entries come from a ClientContext
								// data source for that DOD.
								if (dataSource == null)
								{
									dataSource = new DataSourceDefinition()
										{
											SourceType = DataSourceDefinition.SourceTypeEnum.ClientContext,
											DodName = loaclDod
										};
								}
							}
							
							cb2.DataSourсe = dataSource;
							cb2.ValueMember = visElem.Attribute("ValueMember").SafeValue("");


							if (visElem.Attribute("DisplayMember") != null)
							{
								// The split does not trim, so "Name, Code" gives ["Name", "
								// Code"].
								cb2.DisplayMembers = visElem.Attribute("DisplayMember").Value.Split(',').ToList();
							}
							
							// Missing members are filled from the linked DOD only when a Dod
							// attribute is present: ValueMember from its primary key property, and
							// DisplayMembers from its view's IsPreferredForDisplay properties, of
							// which there must be at least one.
							if (!string.IsNullOrWhiteSpace(loaclDod))
							{
								if (string.IsNullOrWhiteSpace(cb2.ValueMember) || cb2.DisplayMembers.Count == 0)
								{
									if (string.IsNullOrWhiteSpace(cb2.ValueMember))
									{
										ObjectDefinition linkedDod = RC.Get<IGenUIConfigurationManager>().GetDOD(loaclDod);
										cb2.ValueMember = linkedDod.GetPrimaryKeyProperty().Name;
									}

									if (cb2.DisplayMembers.Count == 0)
									{
										ViewDefinition linkedDOD = RC.Get<IGenUIConfigurationManager>().GetDODView(loaclDod);
										cb2.DisplayMembers = linkedDOD.Properties.Where(it => it.IsPreferredForDisplay).Select(it => it.Name).ToList();
										if (cb2.DisplayMembers.Count == 0)
										{ 
											throw new GenUIConfigurationException("DOD '{0}' hasn't IsPreferredForDisplay properties.".f(loaclDod));
										}
									}
								}
							}

							visualizer = cb2;
						}
						break;
					case "selectionbox":
						// The Dod attribute is needed here, since .Value on a missing attribute
						// throws; the linked DOD's "Default" Grid configuration is used, and the
						// as cast leaves Grid null if that object is not an IGridConfiguration.
						SelectionBoxVisualizer sb = new SelectionBoxVisualizer()
						{
							Grid = RC.Get<IGenUIConfigurationManager>().GetConfiguration(ConfigurationConsumerType.Grid, visElem.Attribute("Dod").Value, "Default") as IGridConfiguration
						};
						visualizer = (IVisualizer)sb;
						break;
					case "numericbox":
						// Increment defaults to 1; commas become dots before an invariant-culture
						// parse, so "0,5" and "0.5" both give 0.5.
						NumericBoxVisualizer nb = new NumericBoxVisualizer()
						{
							Incrememt = (visElem.Attribute("Increment") == null ? 1 : (double)Convert.ChangeType((visElem.Attribute("Increment").Value).Replace(',', '.'), typeof(double), CultureInfo.InvariantCulture)),
							FormatString = (visElem.Attribute("FormatString") == null ? null : (String)visElem.Attribute("FormatString").Value)
						};
						visualizer = (IVisualizer)nb;
						break;
					case "datetimebox":
						DateTimeVisualizer dtb = new DateTimeVisualizer();
						// Matching is case-sensitive; any other value, or a missing attribute,
						// gives DateTime.
						switch (visElem.Attribute("Format").SafeValue("DateTime"))
						{
							case "Date":
								dtb.Format = DateTimeVisualizer.DateTimeFormat.Date;
								break;
							case "Time":
								dtb.Format = DateTimeVisualizer.DateTimeFormat.Time;
								break;
							case "LongTime":
								dtb.Format = DateTimeVisualizer.DateTimeFormat.LongTime;
								break;
							default:
								dtb.Format = DateTimeVisualizer.DateTimeFormat.DateTime;
								break;
						}
						visualizer = (IVisualizer)dtb;
						break;
					case "coordinatebox":
						CoordinateVisualizer cob = new CoordinateVisualizer()
						{
							Type = (visElem.Attribute("Type") == null ? null : (String)visElem.Attribute("Type").Value)
						};
						visualizer = (IVisualizer)cob;
						break;
					case "textbox":
						TextBoxVisualizer tb = new TextBoxVisualizer()
						{
							IsMultiLine = visElem.Attribute("IsMultiLine").SafeValue(false),
							Height = visElem.Attribute("Height").SafeValue<int?>(null)
						};
						visualizer = (IVisualizer)tb;
						break;
					case "label":
						LabelVisualizer lb = new LabelVisualizer();
						// Alignment values are case-sensitive; unknown or missing ones fall back
						// to Left horizontally and Center vertically.
						switch (visElem.Attribute("HorizontalAlignment").SafeValue("Left"))
						{
							case "Center":
								lb.HorizontalAlignment = HorizontalAlignment.Center;
								break;
							case "Right":
								lb.HorizontalAlignment = HorizontalAlignment.Right;
								break;
							case "Stretch":
								lb.HorizontalAlignment = HorizontalAlignment.Stretch;
								break;
							default:
								lb.HorizontalAlignment = HorizontalAlignment.Left;
								break;
						}
						switch (visElem.Attribute("VerticalAlignment").SafeValue("Center"))
						{
							case "Top":
								lb.VerticalAlignment = VerticalAlignment.Top;
								break;
							case "Bottom":
								lb.VerticalAlignment = VerticalAlignment.Bottom;
								break;
							case "Stretch":
								lb.VerticalAlignment = VerticalAlignment.Stretch;
								break;
							default:
								lb.VerticalAlignment = VerticalAlignment.Center;
								break;
						}
						visualizer = (IVisualizer)lb;
						break;
					case "image":
						ImageVisualizer iv = new ImageVisualizer
						{
							DataSource = dataSource
						};
						visualizer = (IVisualizer)iv;
						break;
					case "checkbox":
						CheckBoxVisualizer cb = new CheckBoxVisualizer();
						visualizer = (IVisualizer)cb;
						break;
					case "invisible":
						InvisibleVisualizer lvb = new InvisibleVisualizer();
						visualizer = (IVisualizer)lvb;
						break;
					default:
						// The message shows the Name attribute as written, not lower-cased.
						throw new GenUIConfigurationException("Visualiser Name='{1}' isn't supported.".f(System.Environment.NewLine, visElem.Attribute("Name").SafeValue("")));
				}

				// Every branch reaches this point, so each visualizer is marked for Grid, which
				// ViewReader's coverage step relies on. DisplayMember is also stored here unsplit
				// for every kind.
				visualizer.Consumer = ConfigurationConsumerType.Grid;
				visualizer.DisplayMember = visElem.Attribute("DisplayMember").SafeValue("");

				// Создание устанвощика
				// --------------------
				if (visElem.Element("Init") != null)
				{
					// An Init child is parsed as a data source with the property type passed as
					// both type arguments; otherwise the DOD property's DefaultRule is cloned, or
					// left null when it has none.
					visualizer.DefaultRule = DataSourceReader.GetDataSource(visElem.Element("Init"), dodProp.Type, dodProp.Type);
				}
				else if (dodProp.DefaultRule == null)
				{
					visualizer.DefaultRule = null;
				}
				else
				{
					visualizer.DefaultRule = dodProp.DefaultRule.Clone();
				}
				// --------------------

				IList<IRule> allRules = ruleParser.MergeRules(ruleParser.GetRuleList(visElem.Element("Rules"), ref dodProp), parentRules == null ? null : parentRules.ToList());
				// allRules was merged against parentRules.ToList(), a new list, so MergeRules'
				// removals leave the caller's list intact. The visualizer's own rules override
				// parent rules of the same runtime type.
				visualizer.Rules.AddRange(allRules);
			}
			catch (Exception chainDataPopulateExp)
			{
				// Errors from rule parsing arrive already wrapped once, so messages nest; the
				// element XML and the inner message are placed on separate lines.
				throw new GenUIConfigurationException(string.Format("Problem with Visualiser parsing.{0}Element:{0}{1}{0}Error:{0}{2}", System.Environment.NewLine, visElem.ToString(), chainDataPopulateExp.Message));
			}

			return visualizer;
		}
	}
}
