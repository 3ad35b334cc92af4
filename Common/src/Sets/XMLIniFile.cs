/*
 * Reads and writes settings in an XML document loaded through XMLService.GetXML. A value is
 * addressed by a backslash-separated section path, a child element name, and either an attribute
 * or a nested element. Writes walk the section path through GetNodeListByPath, creating missing
 * elements on the way, then set or add an attribute on the matching child. Reads look up only the
 * last part of the section anywhere in the document and never create nodes. When the document
 * failed to load, every call returns null, false or the default it was given.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Common;
using Common.Security;

// примитивная реализация

namespace Sets {
    public class XMLIniFile {
        private XmlDocument _xml = null;
        private string _file_name = null;
        private bool _is_ready = false;

        /// <summary>
        /// Инициализация
        /// </summary>
        public XMLIniFile(string file_name) {
            // GetXML returning null leaves _is_ready false, which every public method checks
            // first.
            _xml = XMLService.GetXML(file_name);
            if (_xml != null) {
                _is_ready = true;
            } else {
                _is_ready = false;
            }
        }

        /// <summary>
        /// Выборка секций
        /// </summary>
        public XmlNodeList getNodeList(string section) {
            if (!_is_ready) {
                return null;
            }

            return GetNodeListByPath(section);
        }
        /// <summary>
        /// Запись
        /// </summary>
        public bool writeString(string section, string nodeName, string valName, string value) {
            return writeString(section, nodeName, valName, value, false);
        }

        /// <summary>
        /// Changes go into the in-memory document _xml. With IsEncoded set, the value is encoded
        /// through MyCoding and stored with an "enc:" prefix, which ReadValue looks for in order to
        /// decode it. SaltLength is set to 8 on both paths so encoding and decoding match.
        /// </summary>
        public bool writeString(string section, string nodeName, string valName, string value, bool IsEncoded) {
            if (!_is_ready) {
                return false;
            }

            if (IsEncoded) {
                MyCoding.SaltLength = 8;
                value = "enc:" + MyCoding.EncodeStringWithBase64(value, "ENCODING_KEY_PLACEHOLDER");
            }

            if (!String.IsNullOrEmpty(section)) {
                // У нас объявлено 2 записи с одним именем(отличающихся регистром).
                string sec_param = section.Substring(1, section.Length - 1);
                // Path parts are matched case-insensitively, but GetElementsByTagName is
                // case-sensitive. For section "net" with an existing <net> element, the "Net"
                // lookup walks into <net>, returns an empty list, and the retry with "net" finds
                // it.
                string section1 = (Convert.ToString(section[0])).ToUpper() + sec_param;
                string section2 = (Convert.ToString(section[0])).ToLower() + sec_param;
                section = section1;

                // Получим node
                XmlNodeList xnl = GetNodeListByPath(section1);
                // Если null или кол-во значении нет.
                if (xnl == null || xnl.Count == 0) {
                    xnl = GetNodeListByPath(section2);
                    section = section2; // На случай если код ниже не отработает по обстоятельствам.
                }

                // Проверим
                if (xnl != null && xnl[0] != null) {
                    // Добавим атрибуты
                    if (section.IndexOf('\\') >= 0) {
                        // Only the last path part is compared with xn.Name, because an element's
                        // name does not include the path.
                        section = section.Substring(section.LastIndexOf('\\') + 1);
                    }

                    XmlNode xn = xnl[0];

                    // Корректность 
                    if (xn.Name == section) {
                        foreach (XmlNode _xn in xn.ChildNodes) {
                            // Only the first child whose name matches nodeName is changed.
                            // Matching attributes are updated regardless of case; Append then
                            // replaces any attribute with exactly the same name, so valName always
                            // ends up holding the value.
                            if (_xn.Name.ToLower() == nodeName.ToLower()) {
                                foreach (XmlAttribute xa in _xn.Attributes) {
                                    if (xa.Name.ToLower() == valName.ToLower()) {
                                        xa.Value = value;
                                    }
                                }

                                _xn.Attributes.Append(_xml.CreateAttribute(valName));
                                _xn.Attributes[valName].Value = value;
                                return true;
                            }
                        }

                        // When no child matches, a new element named nodeName carrying the one
                        // attribute is added under the section.
                        XmlNode newnode = _xml.CreateNode(XmlNodeType.Element, "", nodeName, "");
                        newnode.Attributes.Append(_xml.CreateAttribute(valName));
                        newnode.Attributes[valName].Value = value;
                        xn.AppendChild(newnode);
                        return true;
                    }
                }

                // Returns false when the section element cannot be found or its name does not
                // match exactly.
                return false;
            }

            return false;
        }

        /// <summary>
        /// Walks down from the document element, taking the first child whose name matches each
        /// part regardless of case, and creates an element for any part that is missing. It then
        /// searches the whole document, case-sensitively, for the last part's name. Example: "A\\B"
        /// with only &lt;a&gt; under the root finds &lt;a&gt;, adds &lt;B&gt; under it, and returns
        /// every element named B.
        /// </summary>
        private XmlNodeList GetNodeListByPath(string Path) {
            string[] parts_of_path = Path.Split('\\');
            bool IsExist = false;
            XmlNode CurrentXN = _xml.DocumentElement;
            string LastNodeName = null;

            foreach (string part in parts_of_path) {
                LastNodeName = part;
                // Получим лист
                XmlNode xrf = null;
                foreach (XmlNode xnl in CurrentXN.ChildNodes) {
                    if (xnl.Name.ToLower() == part.ToLower()) {
                        xrf = xnl;
                        break;
                    }
                }

                // Создаем узлы по ходу пьесы
                if (xrf != null) {
                    CurrentXN = xrf;
                    IsExist = true;
                } else {
                    XmlNode _cxn = _xml.CreateNode(XmlNodeType.Element, part, null);
                    CurrentXN.AppendChild(_cxn);
                    CurrentXN = _cxn;
                }
            }

            // Missing parts were created above, so a list is returned even for a path that was
            // wholly or partly new.
            return _xml.GetElementsByTagName(LastNodeName);
        }

        /// <summary>
        /// Only the last part of the section is used, and it is looked up across the whole document
        /// by exact name, then with a lower-case first letter. Nothing is created. Example: with
        /// &lt;Net&gt;&lt;Port value="2006"/&gt;&lt;/Net&gt;, ReadValue("Net", "Port", "value",
        /// AtributeValue) returns "2006"; the other mode reads the inner text of a child element
        /// such as &lt;Port&gt;&lt;value&gt;2006&lt;/value&gt;&lt;/Port&gt;.
        /// </summary>
        public string ReadValue(string section, string NodeName, string valName, IniXmlRecordType p_xmlRecordType) {
            if (!_is_ready) {
                return null;
            }

            if (!String.IsNullOrEmpty(section)) {
                if (section.IndexOf('\\') >= 0) {
                    section = section.Substring(section.LastIndexOf('\\') + 1);
                }
                // У нас объявлено 2 записи с одним именем(отличающихся регистром).
                string sec_param = section.Substring(1, section.Length - 1);
                string section1 = (Convert.ToString(section[0])).ToUpper() + sec_param;
                string section2 = (Convert.ToString(section[0])).ToLower() + sec_param;

                // Получим node
                XmlNodeList xnl = _xml.GetElementsByTagName(section1);
                // Если null или кол-во значении нет.
                if (xnl == null || xnl.Count == 0) {
                    xnl = _xml.GetElementsByTagName(section2);
                }

                // Проверим
                if (xnl[0] != null) {
                    XmlNode xn = xnl[0];

                    // Корректность 
                    if (xn.Name.ToLower() == section.ToLower()) {
                        foreach (XmlNode _xn in xn.ChildNodes) {
                            if (_xn.Name.ToLower() == NodeName.ToLower()) {
                                if (p_xmlRecordType == IniXmlRecordType.AtributeValue) {
                                    foreach (XmlAttribute xa in _xn.Attributes) {
                                        if (xa.Name.ToLower() == valName.ToLower()) {
                                            string value = xa.Value;
                                            // Values written with IsEncoded are decoded after
                                            // their "enc:" prefix is stripped.
                                            if (value.StartsWith("enc:")) {
                                                MyCoding.SaltLength = 8;
                                                return MyCoding.DecodeStringWithBase64(value.Substring(4), "ENCODING_KEY_PLACEHOLDER");
                                            }
                                            return value;
                                        }
                                    }
                                } else {
                                    foreach (XmlNode _xn1 in _xn.ChildNodes) {
                                        if (_xn1.Name.ToLower() == valName.ToLower()) {
                                            return _xn1.InnerText;
                                        }
                                    }
                                }
                            }
                        }                        
                    }
                }
            }

            return null;
        }

        public string readString(string p_section, string p_nodeName, string p_valName) {
            // Reads attribute values only.
            return ReadValue(p_section, p_nodeName, p_valName, IniXmlRecordType.AtributeValue);
        }

        public bool writeInteger(string section, string nodeName, string valName, int value) {
            // The value is stored with its sign, so -5 is read back as -5.
            return writeString(section, nodeName, valName, Convert.ToString(value));
        }

        /// <summary>
        /// def is returned when the value is missing or empty. If text is present but is not an
        /// integer, TryParse sets result to 0, so "abc" gives 0.
        /// </summary>
        public int readInteger(string section, string NodeName, string valName, int def) {
            string _value = readString(section, NodeName, valName);
            if (String.IsNullOrEmpty(_value)) {
                return def;
            } else {
                int result = def;
                int.TryParse(_value, out result);
                return result;
            }
        }
    }
}
