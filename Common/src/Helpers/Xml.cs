/*
 * Merges a report set stored in SQLite into a report XML document, finds report elements in such a
 * document and writes a report set back. AddReportSetToReportXml reads the 'system' row of
 * _XML_ReportSet and grafts its root into the target document, rebuilding nodes through XmlCopy.
 * SaveReportSetInDb stores a document under the same 'system' row, and GetReportNode searches
 * container and report nodes.
 */
using System.Data;
using System.Xml;

namespace Common.Helpers
{
	public class Xml
	{
		public static void AddReportSetToReportXml(XmlDocument xml, int childNodeNumber = 0)
		{
			XmlDocument reportSet = new XmlDocument();
			// sqlite_master lists the database's tables, so this checks that _XML_ReportSet exists
			// before querying it; without the table or a non-blank row, reportSet stays empty and
			// nothing is added.
			if (DataBaseSQLite.VDB.SQLExec("SELECT * FROM sqlite_master WHERE name ='_XML_ReportSet'").Rows.Count != 0)
			{
				DataBaseSQLite.MyDataTable dataBaseSQLite = DataBaseSQLite.VDB.SQLExec("SELECT _XML_ReportSet.xml FROM _XML_ReportSet WHERE (_XML_ReportSet.userId = 'system') limit 1");
				if (dataBaseSQLite.Rows.Count != 0)
				{
					string item = dataBaseSQLite.Rows[0]["xml"].ToString();
					if (!string.IsNullOrWhiteSpace(item))
					{
						reportSet.LoadXml(item);
					}
				}
			}
			// XmlNodeList returns null for an index past its end, which leads to the
			// document-level branch below.
			XmlNode targetNode = xml.ChildNodes[childNodeNumber];
			XmlElement documentElement = reportSet.DocumentElement;
			if (documentElement != null)
			{
				// Nodes from another XmlDocument cannot be appended directly, so the root and its
				// attributes are rebuilt in the target document, with its child elements only.
				XmlNode xmlNodes = xml.CreateElement(documentElement.Name);
				foreach (XmlAttribute attribute in documentElement.Attributes)
				{
					XmlAttribute xmlAttributes = xml.CreateAttribute(attribute.Name);
					XmlText xmlTexts = xml.CreateTextNode(attribute.Value);
					xmlAttributes.AppendChild(xmlTexts);
					if (xmlNodes.Attributes != null)
					{
						xmlNodes.Attributes.Append(xmlAttributes);
					}
				}
				foreach (XmlNode childNode in documentElement.SelectNodes("*"))
				{
					XmlElement xmlElements = Xml.XmlCopy(xml, childNode);
					xmlNodes.AppendChild(xmlElements);
				}
				// With a target child present, the copy becomes its last child; otherwise it is
				// appended to the document itself.
				if (targetNode != null)
				{
					targetNode.AppendChild(xmlNodes);
					return;
				}
				targetNode = xmlNodes;
				xml.AppendChild(targetNode);
			}
		}

		/// <summary>
		/// Recursively rebuilds a node and its attributes as elements owned by the target document.
		/// The copy takes the node's name and attributes, and every child element is rebuilt too;
		/// text and comments are not copied.
		/// </summary>
		public static XmlElement XmlCopy(XmlDocument xml, XmlNode node)
		{
			XmlElement xmlElements = xml.CreateElement(node.Name);
			XmlAttribute xmlAttributes = null;
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					xmlAttributes = xml.CreateAttribute(attribute.Name);
					XmlText xmlTexts = xml.CreateTextNode(attribute.Value);
					xmlAttributes.AppendChild(xmlTexts);
					xmlElements.Attributes.Append(xmlAttributes);
				}
			}
			if (xmlAttributes != null)
			{
				xmlElements.Attributes.Append(xmlAttributes);
			}
			foreach (XmlNode childNode in node.SelectNodes("*"))
			{
				XmlElement xmlElements1 = Xml.XmlCopy(xml, childNode);
				xmlElements.AppendChild(xmlElements1);
			}
			return xmlElements;
		}

		/// <summary>
		/// Searches ReportNode elements under the document's second child node for one with Type
		/// Container and the given Name, then that container's direct children for Type Report and
		/// reportName. Returns the first match, or null when the document is null or nothing
		/// matches.
		/// </summary>
		public static XmlElement GetReportNode(XmlDocument MainReportingXml, string containerName, string reportName)
		{
		    if (MainReportingXml != null)
		    {
		        foreach (XmlElement selectNode in MainReportingXml.ChildNodes[1].SelectNodes("ReportNode"))
		        {
		            if (selectNode.HasAttributes && selectNode.HasAttribute("Type") &&
		                selectNode.Attributes["Type"].Value == "Container" && selectNode.HasAttribute("Name") &&
		                selectNode.Attributes["Name"].Value == containerName)
		            {
		                foreach (XmlElement xmlElement in selectNode)
		                {
		                    if (xmlElement.HasAttributes && xmlElement.HasAttribute("Type") &&
		                        xmlElement.Attributes["Type"].Value == "Report" && xmlElement.HasAttribute("Name") &&
		                        xmlElement.Attributes["Name"].Value == reportName)
		                    {
		                        return xmlElement;
		                    }
		                }
		            }
		        }
		    }
		    return null;
		}

		/// <summary>
		/// Updates the existing 'system' row, or inserts one when none exists; the insert names no
		/// columns, so 'system' fills the table's first column and the XML the second.
		/// </summary>
		public static void SaveReportSetInDb(XmlDocument xReportSet)
		{
			if (DataBaseSQLite.VDB.SQLExec("SELECT _XML_ReportSet.xml FROM _XML_ReportSet WHERE (_XML_ReportSet.userId = 'system') limit 1").Rows.Count != 0)
			{
				DataBaseSQLite.VDB.SQLExec(string.Concat("update _XML_ReportSet set xml = ", DataBaseSQLite.VDB.GetString(xReportSet.OuterXml), " where userId = 'system'"));
				return;
			}
			string str = DataBaseSQLite.VDB.GetString(xReportSet.OuterXml);
			DataBaseSQLite.VDB.SQLExec(string.Concat("insert into _XML_ReportSet  VALUES ('system', ", str, ")"));
		}
	}
}
