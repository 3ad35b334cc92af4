/*
 * Keeps a list of setting sources, each identified by a sign, and moves their values between each
 * source and one of two stores, chosen per source by its store type. For ReadWrite sources,
 * SaveValues writes one row per value into the _Settings table, keyed by set_id and cName,
 * together with the value's type name; LoadValues reads those rows back and rebuilds each value
 * from that type name. Every other source goes to an XML ini file, under one node per sign, with
 * Value and ValueType attributes for each key. The parameterless overloads walk every registered
 * source in registration order.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.Security.Policy;
using System.Windows.Forms;
using System.Xml;
using DataBaseSQLite;
using Torsalin.ReferenceCollector;
using Sets;
using Interfaces;
namespace Common.Settings
{
    public class SettingsDataSource
    {

        /// <summary>
        /// Sources kept in registration order. Duplicate signs are not rejected: the indexer
        /// returns the first match, while SaveValues(string) saves every match.
        /// </summary>
        private Collection<SettingSourceElement> _Sources = new Collection<SettingSourceElement>();
        public void RegSource(string Sign, SetsValuesStoreTypeEnum StoreType)
        {
            // The store type is set after construction, so it must be assigned before the element
            // is added and later saved or loaded.
            var elem = new SettingSourceElement(Sign);

            elem.SetsValuesStoreType = StoreType;
            _Sources.Add(elem);
        }
        public SettingSourceElement this[string Sign]
        {
            get
            {
                // Linear search by exact, case-sensitive sign comparison; an unknown sign yields
                // null rather than an exception.
                foreach (SettingSourceElement src in _Sources)
                    if (src.SetsSign == Sign)
                        return src;
                return null;
            }

        }
        public void SaveValues()
        {
            foreach (SettingSourceElement src in _Sources)
                SaveValues(src);
        }
        public void SaveValues(SettingSourceElement tab)
        {

            var values = tab.GetValues();
            // One Hashtable is reused for every entry. This is safe only because all four columns
            // are reassigned on each pass.
            var row = new Hashtable();
            var iniXml = new XMLIniFile("ini");
            if (tab.SetsValuesStoreType == SetsValuesStoreTypeEnum.ReadWrite)
            {
                foreach (DictionaryEntry entry in values)
                {

                    row["set_id"] = tab.SetsSign;
                    row["cName"] = entry.Key.ToString();
                    row["cValue"] = entry.Value;

                    if (entry.Value != null)
                    {
                        // The full type name is stored so LoadValues can resolve the type again. A
                        // null value is recorded as System.Object instead.
                        row["cValueType"] = entry.Value.GetType().FullName;
                        var tp = entry.Value.GetType();
                        // Reference types other than string, for example a List<int>, are stored
                        // as an XML string. Enums, value types and strings keep their own value in
                        // cValue.
                        if (!tp.IsEnum && tp.IsClass && tp != typeof(string))
                        {
                            row["cValue"] = XmlSerializationHelper.Obj2XmlStr(entry.Value);
                        }
                    }
                    else
                        row["cValueType"] = typeof(object).FullName;
                    
                    // Single quotes in the sign and key are doubled before being placed in the
                    // filter, so a key O'Brien becomes cName='O''Brien'.
                    VDB.UpdateItemWhere("_Settings", ref row, string.Format("set_id='{0}' and cName='{1}'", (tab.SetsSign ?? "").Replace("'", "''"), entry.Key.ToString().Replace("'", "''")));
                }
            }
            else
            {

                // Each key becomes a child of the app\settings\Set<sign> node, with a Value
                // attribute and a ValueType attribute holding the type's full name.
                foreach (DictionaryEntry entry in values)
                {

                    if (entry.Value != null)
                    {
                        if (entry.Value is Array)
                        {
                            // Arrays are turned into text by VDB.GetString, not by ToString, which
                            // for an array would give only its type name.
                            iniXml.writeString("app\\settings\\Set" + tab.SetsSign, entry.Key.ToString(), "Value", VDB.GetString(entry.Value));
                            iniXml.writeString("app\\settings\\Set" + tab.SetsSign, entry.Key.ToString(), "ValueType", entry.Value.GetType().FullName);
                        }
                        else
                        {
                            iniXml.writeString("app\\settings\\Set" + tab.SetsSign, entry.Key.ToString(), "Value", entry.Value.ToString());
                            iniXml.writeString("app\\settings\\Set" + tab.SetsSign, entry.Key.ToString(), "ValueType", entry.Value.GetType().FullName);

                        }
                    }
                    else
                    {
                        // A null value is written as two empty attributes, so the key still exists
                        // in the file.
                        iniXml.writeString("app\\settings\\Set" + tab.SetsSign, entry.Key.ToString(), "Value", "");
                        iniXml.writeString("app\\settings\\Set" + tab.SetsSign, entry.Key.ToString(), "ValueType", "");

                    }
                }
            }

        }
        public void SaveValues(string SetName)
        {
            foreach (SettingSourceElement src in _Sources)
                if (src.SetsSign == SetName)
                    SaveValues(src);

        }
        public void LoadValues(SettingSourceElement tab)
        {
            var iniXml = new XMLIniFile("ini");
            var values = new Hashtable();
            if (tab.SetsValuesStoreType == SetsValuesStoreTypeEnum.ReadWrite)
            {
                // The same quote doubling as in SaveValues keeps the set_id filter matching a sign
                // that contains an apostrophe.
                var data = VDB.SQLExec("select * from _Settings where set_id='" + (tab.SetsSign ?? "").Replace("'", "''") + "'");
                if (data != null)
                {
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        try
                        {
                            // Type.GetType with a name that has no assembly part only finds types
                            // in the calling assembly or mscorlib. A type it cannot resolve
                            // returns null, and the value is then kept as a raw string.
                            var tp = Type.GetType(data.GC(i, "cValueType").ToString());
                            if (tp != null)
                            {
                                if (!tp.IsEnum && tp.IsClass && tp != typeof(string))
                                {
                                    // This mirrors the XML serialisation in SaveValues for class
                                    // types other than string.
                                    values[data.GC(i, "cName").ToString()] = XmlSerializationHelper.XmlStr2Obj(tp, data.GC(i, "cValue").ToString());
                                }
                                else
                                    values[data.GC(i, "cName").ToString()] = VDB.GetObject(data.GC(i, "cValue").ToString(), tp);
                            }
                            else
                                values[data.GC(i, "cName").ToString()] = data.GC(i, "cValue").ToString();
                        }
                        catch (Exception er)
                        {

                            // A row that fails to convert is logged and skipped. The remaining
                            // rows still load, so one bad value does not block the whole set.
                            RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(er);
                        }
                    }



                    // SetValues runs whenever the query returned a table, even an empty one, and
                    // then receives an empty Hashtable. When the query returns null, the source is
                    // left untouched.
                    tab.SetValues(values);
                }
            }
            else
            {
                XmlNodeList nodes = iniXml.getNodeList("app\\settings\\Set" + tab.SetsSign);
                // Only the first matching node is read. If there is no node, or it has no
                // children, SetValues is not called at all.
                if (nodes != null && nodes.Count > 0)
                    if (nodes[0].ChildNodes.Count > 0)
                    {

                        foreach (XmlNode node in nodes[0].ChildNodes)
                        {
                            // This branch has no try/catch, so a missing attribute or a failed
                            // conversion throws out of LoadValues, and values already read are not
                            // applied.
                            Type tp = Type.GetType(node.Attributes["ValueType"].Value);

                            if (tp != null)
                            {
                                // byte[] and enums go through VDB.GetObject. Everything else is
                                // parsed with Convert.ChangeType, which uses the current culture,
                                // just as ToString did when the value was saved; for example "42"
                                // with type Int32 becomes 42.
                                if (tp == typeof(byte[]) || tp.IsEnum)
                                    values[node.Name] = VDB.GetObject(node.Attributes["Value"].Value, tp);
                                else
                                    values[node.Name] = Convert.ChangeType(node.Attributes["Value"].Value, tp);
                            }
                            else
                                values[node.Name] = node.Attributes["Value"].Value;
                        }
                        tab.SetValues(values);
                    }
            }


        }

        public void LoadValues()
        {
            foreach (SettingSourceElement src in _Sources)
                LoadValues(src);

        }
    }

    
    /// <summary>
    /// A collection of property bindings with one shared access policy, which defaults to GetSet.
    /// </summary>
    class PropertyBindingCollection: Collection<PropertyBinding>
    {
        public ProperyReadWriteAccess ReadWritePolicy=ProperyReadWriteAccess.GetSet;
    }

    /// <summary>
    /// Привяка к  свойством объекта объекта 
    /// </summary>
 class PropertyBinding
 {
     /// <summary>
     /// Together these three fields identify the bound property: the object's type, the instance
     /// itself, and the property's name.
     /// </summary>
     public Type TypeOfBindedObject;
     public object Obj;
     public string ObjPropertyName;
    }

}
