/*
 * Keeps a process-wide cache of named XmlDocuments in a Hashtable, loading each on first request
 * and writing them back on shutdown. GetXML and LoadXML pick the source file by comparing
 * candidates in the per-user folder and in GlobSet.XMLSPath, using last-write times and a "cache"
 * document that records known modification dates. IsFileWasModified, SaveDateToCache and the
 * CompareDocuments overloads use that cache, plus a DocumentVersion attribute, to decide whether a
 * file should replace an in-memory copy. _XMLS and _OpenXmlTimes are shared state that every
 * insertion updates together, and SaveXMLS relies on that pairing.
 */
namespace Common
{
    using Torsalin.ReferenceCollector;
    using Interfaces;
    using Microsoft.Win32;
    using Sets;
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// All members are static, so one set of loaded documents is shared by the whole process.
    /// </summary>
    public class XMLService
    {
        /// <summary>
        /// Raised with the key and document just before SaveXMLS writes an in-memory document over
        /// its file; it is not raised when the disk copy is reloaded and re-saved instead.
        /// </summary>
        public static event SimpleTemplateDouble<string, XmlDocument> XMLIsStoringToDisk;

        /// <summary>
        /// Keys are either bare names such as "ini" or "cache" (resolved against the folders) or
        /// strings containing a backslash, which SaveXMLS treats as full file paths.
        /// </summary>
        private static Hashtable _XMLS = new Hashtable();
        /// <summary>
        /// Holds, per key, the moment the document was loaded or set; SaveXMLS compares it with the
        /// file's last-write time to detect edits made on disk in the meantime.
        /// </summary>
        private static Hashtable _OpenXmlTimes = new Hashtable();

        /// <summary>
        /// Preloads the "ini" document so later GetXML("ini") calls hit the table.
        /// </summary>
        public static void InitInstance()
        {
            LoadXML("ini");
        }

        /// <summary>
        /// Writes every cached document back through SaveXMLS.
        /// </summary>
        public static void UnInitInstance()
        {
            SaveXMLS();
        }

        public static void SaveXMLS()
        {
            try
            {
                string UserDataPath = string.Empty;
                UserDataPath = Application.LocalUserAppDataPath;
                // LocalUserAppDataPath ends with a product-version folder, so taking its parent
                // gives one folder used regardless of version.
                UserDataPath = Path.GetDirectoryName(UserDataPath);
                // Full-path keys are compared and saved at that same path; bare-name keys compare
                // the file in GlobSet.XMLSPath but always save into the user folder.
                foreach (DictionaryEntry d in _XMLS)
                {
                    if (d.Key.ToString().Contains("\\"))
                    {
                        // The file is older than our load time, so the in-memory copy wins and is
                        // saved; otherwise the newer disk content is reloaded and saved unchanged,
                        // dropping in-memory edits.
                        if (System.IO.File.GetLastWriteTime(d.Key.ToString()) < (System.DateTime)_OpenXmlTimes[d.Key])
                        {
                            if (XMLIsStoringToDisk != null)
                            {
                                XMLIsStoringToDisk((d.Key.ToString()), (d.Value as XmlDocument));
                            }
                            (d.Value as XmlDocument).Save(d.Key.ToString());
                        }
                        else
                        {
                            (d.Value as XmlDocument).Load(d.Key.ToString());
                            (d.Value as XmlDocument).Save(d.Key.ToString());
                        }

                    }
                    else
                        if (System.IO.File.GetLastWriteTime(GlobSet.XMLSPath + d.Key.ToString() + (d.Key.ToString().EndsWith(".xml") ? string.Empty : ".xml")) < (System.DateTime)_OpenXmlTimes[d.Key])
                        {
                            if (XMLIsStoringToDisk != null)
                            {
                                XMLIsStoringToDisk((d.Key.ToString()), (d.Value as XmlDocument));
                            }

                            (d.Value as XmlDocument).Save(UserDataPath + @"\" + d.Key.ToString() + (d.Key.ToString().EndsWith(".xml") ? string.Empty : ".xml"));
                        }
                        else
                        {
                            (d.Value as XmlDocument).Load(GlobSet.XMLSPath + d.Key.ToString() + (d.Key.ToString().EndsWith(".xml") ? string.Empty : ".xml"));
                            (d.Value as XmlDocument).Save(UserDataPath + @"\" + d.Key.ToString() + (d.Key.ToString().EndsWith(".xml") ? string.Empty : ".xml"));

                        }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an unwritable path, stops the loop, so documents after the
                // failing one are not saved.
                RC.Get<Torsalin.Interfaces.Logging.ILog>().Error("Ошибка сохранения xml", ex);
            }
        }

        /// <summary>
        /// Returns the cached instance itself, so callers editing it change what SaveXMLS later
        /// writes.
        /// </summary>
        public static XmlDocument GetXML(string name)
        {
            if (_XMLS.ContainsKey(name))
            {
                return (_XMLS[name] as XmlDocument);
            }
            LoadXML(name);
            // Hashtable returns null for an absent key, so if no candidate file could be loaded
            // the caller receives null and nothing is stored.
            if (_XMLS[name] != null)
            { return (_XMLS[name] as XmlDocument); }
            else
            { return null; }

        }

        /// <summary>
        /// Builds two candidate paths (user folder, then common folder), orders them, and loads the
        /// first that exists and parses, falling back to a same-named ".slx" file read through
        /// MyEncodedFileStream.
        /// </summary>
        private static void LoadXML(string p_fullName)
        {

            var xml_extension = ".xml";

            // имя xml файла данных для загрузки
            string name = p_fullName;

            // Loading is skipped for a name already present, so a later file change is only picked
            // up via SetXML or a restart.
            if (!_XMLS.ContainsKey(name))
            {
                // моя папка с настройками (Application.LocalUserAppDataPath)

                string userDataPath = string.Empty;
                userDataPath = Application.LocalUserAppDataPath;
                userDataPath = Path.GetDirectoryName(userDataPath);


                // файлы для попытки загрузки
                string[] trys = new string[2];

                // в первом случае ищем в локальной папке для данной программы
                trys[0] = userDataPath + @"\" + name + (name.EndsWith(xml_extension)?string.Empty:xml_extension);
                // во втором в общей папке для программ на этом компьютере
                trys[1] = GlobSet.XMLSPath + name +(name.EndsWith(xml_extension)?string.Empty: xml_extension);
                // если времена модификации последних файлов совпадают, лучше брать из локальной папки, т.к. можем не иметь доступа для записи в общую

                if (name == "cache" || !IsFileWasModified(trys[1]))
                {
                    // Sorts the candidates by last-write time, newest first; a missing file gets
                    // the earliest date File.GetLastWriteTime reports and drops to the end.
                    System.DateTime[] t = new System.DateTime[trys.Length];
                    for (int i = 0; i < t.Length; i++)
                    {
                        t[i] = System.IO.File.GetLastWriteTime(trys[i]);
                    }
                    for (int i = 0; i < t.Length; i++)
                    {
                        for (int j = 0; j < t.Length - 1; j++)
                        {
                            // Strict less-than keeps the original order on ties, e.g. equal times
                            // leave the user-folder path first.
                            if (t[j] < t[j + 1])
                            {
                                DateTime dt = t[j];
                                t[j] = t[j + 1];
                                t[j + 1] = dt;
                                string a_buf = trys[j];
                                trys[j] = trys[j + 1];
                                trys[j + 1] = a_buf;
                            }
                        }
                    }
                }
                else
                {
                    //Перезаписываем кэш и выполняем код для распакованного файла
                    SaveDateToCache(trys[1]);
                    var trySTR = trys[0];
                    trys[0] = trys[1];
                    trys[1] = trySTR;

                }
                // Each candidate is tried in order, and the first success returns.
                foreach (var st in trys)
                {
                    var fileresult = st;
                    if (System.IO.File.Exists(st))
                    {

                        XmlDocument doc = new XmlDocument();
                        // If setting access or parsing throws, this candidate is skipped and the
                        // next one is tried.
                        try
                        {
                            Common.Security.BaseActions.SetWriteAccessToAllSids(fileresult);
                            doc.Load(fileresult);
                        }
                        catch (Exception)
                        {

                            continue;


                        }
                        RC.Get<Torsalin.Interfaces.Logging.ILog>().Debug(string.Format("Загружен '{1}' с внутренним именем '{0}'", p_fullName, new System.IO.FileInfo(fileresult).FullName));
                        _XMLS[p_fullName] = doc;
                        _OpenXmlTimes[p_fullName] = System.DateTime.Now;
                        return;
                    }
                    else
                    {
                        // Replaces the four-character ".xml" suffix, which every candidate ends
                        // with, by ".slx".
                        var files = st.Substring(0,st.Length-4) + ".slx";
                        if (System.IO.File.Exists(files))
                        {
                            Common.Security.BaseActions.SetWriteAccessToAllSids(files);
                            var encodefile = new Common.Security.MyEncodedFileStream(files, FileMode.Open);
                            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();

                            xmldoc.Load(encodefile);
                            // Unlike the plain-XML branch, this uses Add, which throws if the key
                            // is already present; the check at the top makes it absent here.
                            _OpenXmlTimes[name] = System.DateTime.Now;
                            _XMLS.Add(name, xmldoc);

                            encodefile.Close();
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Replaces or adds a document and stamps the current time, so SaveXMLS will write it
        /// unless the file is changed on disk afterwards.
        /// </summary>
        public static void SetXML(string name, XmlDocument doc)
        {
            _XMLS[name] = doc;
            _OpenXmlTimes[name] = System.DateTime.Now;
        }

        #region Методы для работы с кэшем

        /// <summary>
        /// Проверяет, был ли изменён файл с момента записи его даты в кэш
        /// </summary>
        /// <param name="Path">Путь к файлу</param>
        /// <returns></returns>
        public static bool IsFileWasModified(string Path)
        {
            // A path that is not rooted is treated as relative to the application folder.
            if ((Path != null) && !System.IO.Path.IsPathRooted(Path))
            {
                Path = GlobSet.AppPath + Path;
            }

            // The lookup is by lower-cased path, so entries match regardless of letter case.
            XmlDocument cacheDoc = GetXML("cache");
            Path = Path.ToLower();

            // With no cache document a new one is built holding only this file, registered via
            // SetXML, and the file counts as modified.
            if (cacheDoc == null)
            {
                cacheDoc = new XmlDocument();
                cacheDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><cache></cache>");
                XmlNode f = cacheDoc.CreateNode(XmlNodeType.Element, "File", "");
                // Index 1 is the root element, because index 0 is the XML declaration written just
                // above.
                cacheDoc.ChildNodes[1].AppendChild(f);
                XmlAttribute attr = cacheDoc.CreateAttribute("DateModify");
                attr.Value = File.GetLastWriteTime(Path).ToString();
                f.Attributes.Append(attr);
                attr = cacheDoc.CreateAttribute("FilePath");
                attr.Value = Path;
                f.Attributes.Append(attr);

                SetXML("cache", cacheDoc);

                return true;
            }
            else
            {
                foreach (XmlNode f in cacheDoc.ChildNodes[1].ChildNodes)
                {
                    if (f.Attributes["FilePath"].Value == Path)
                    {
                        DateTime dt = File.GetLastWriteTime(Path);
                        // Dates are compared as DateTime.ToString text, so the check depends on
                        // the same culture formatting as when the entry was written.
                        if (dt.ToString() != f.Attributes["DateModify"].Value)
                        {
                            return true;
                        }

                        return false;
                    }

                }
                // An unknown path gets a new entry and counts as modified; the entry is appended
                // to the cached instance, so no SetXML call is needed.
                XmlNode d = cacheDoc.CreateNode(XmlNodeType.Element, "File", "");
                cacheDoc.ChildNodes[1].AppendChild(d);
                XmlAttribute a = cacheDoc.CreateAttribute("DateModify");
                a.Value = File.GetLastWriteTime(Path).ToString();
                d.Attributes.Append(a);
                a = cacheDoc.CreateAttribute("FilePath");
                a.Value = Path;
                d.Attributes.Append(a);

                return true;
            }
        }

        /// <summary>
        /// Сохраняет файл как актуальный
        /// </summary>
        /// <param name="Path"></param>
        public static void SaveDateToCache(string Path)
        {
            if ((Path != null) && !System.IO.Path.IsPathRooted(Path))
            {
                Path = GlobSet.AppPath + Path;
            }
            // Relies on the cache document being loaded; only existing entries are updated, and a
            // path with no entry is left unrecorded.
            XmlDocument doc = GetXML("cache");
            Path = Path.ToLower();
            foreach (XmlNode f in doc.ChildNodes[1].ChildNodes)
            {
                if (f.Attributes["FilePath"].Value == Path)
                {
                    string date = File.GetLastWriteTime(Path).ToString();
                    f.Attributes["DateModify"].Value = date;
                }

            }
        }

        /// <summary>
        /// Проверка необходимости загрузки обновленных данных из файла по версии
        /// </summary>
        /// <param name="Path1">Полный путь к XML-файлу</param>
        /// <param name="Doc2">Сравниваемый документ</param>
        public static bool CompareDocuments(string Path1, XmlDocument Doc2)
        {
            // Relative paths are rejected here.
            if (!System.IO.Path.IsPathRooted(Path1))
                throw new ArgumentException("Необходимо передавать полный путь к файлу!");

            // With no document to compare against, reloading from the file is always needed.
            if (Doc2 == null)
            {
                return true;
            }
            if ((Path1 != null) && !System.IO.Path.IsPathRooted(Path1))
            {
                Path1 = GlobSet.AppPath + Path1;
            }


            XmlDocument Doc1 = new XmlDocument();
            Doc1.Load(Path1);

            // The placeholder is replaced by the running product version in the file on disk as
            // well as in Doc1, so the file's write time changes here.
            if (Doc1.InnerXml.Contains("%AppVersion%"))
            {
                string s = File.ReadAllText(Path1, Encoding.Default);
                s = s.Replace("%AppVersion%", Application.ProductVersion);
                File.WriteAllText(Path1, s, Encoding.Default);
                Doc1.LoadXml(s);
            }

            XmlAttribute docVersion = Doc2.DocumentElement.Attributes["DocumentVersion"];
            if (docVersion != null)
            {
                // A placeholder version in Doc2 is removed case-insensitively, so e.g.
                // Doc2="%AppVersion%" with a versioned Doc1 yields 1 below and the method returns
                // true.
                if (docVersion.Value.ToLower() == "%appversion%")
                {
                    Doc2.DocumentElement.Attributes.Remove(docVersion);
                }
            }

            // Result codes: -1 Doc1 unversioned, 0 equal, 1 Doc1 newer or Doc2 unversioned, 2 Doc1
            // older.
            switch (CompareDocuments(Doc1, Doc2))
            {
                case -1: // Doc#1 не имеет версии
                    return IsFileWasModified(Path1);
                case 0: //Doc#1 = Doc#2
                    // Equal versions still reload when the file date differs from the cache, and
                    // the new date is then recorded so the next call returns false.
                    bool wasChange = IsFileWasModified(Path1);
                    if (wasChange)
                    {
                        SaveDateToCache(Path1);
                    }
                    return wasChange;
                case 1: //Doc#1 > Doc#2
                    return true;
                case 2: //Doc#1 < Doc#2
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Сравнение версий загружаемых документов
        /// </summary>
        /// <param name="Doc1">Первый документ</param>
        /// <param name="Doc2">Сравниваемый документ</param>
        public static int CompareDocuments(XmlDocument Doc1, XmlDocument Doc2)
        {
            if (Doc1.DocumentElement.Attributes["DocumentVersion"] != null)
            {
                if (Doc2.DocumentElement.Attributes["DocumentVersion"] != null)
                {
                    string v1 = Doc1.DocumentElement.Attributes["DocumentVersion"].Value;
                    string v2 = Doc2.DocumentElement.Attributes["DocumentVersion"].Value;
                    Version ver1 = null;
                    Version ver2 = null;
                    // This exact-case placeholder is resolved to the product version and written
                    // back into the document's attribute.
                    if (v1 == "%AppVersion%")
                    {
                        ver1 = new Version(Application.ProductVersion);
                        Doc1.DocumentElement.Attributes["DocumentVersion"].Value = ver1.ToString();
                    }
                    else
                    {
                        // The Version constructor throws on a string that is not a dotted number
                        // list.
                        ver1 = new Version(v1);
                    }
                    if (v2 == "%AppVersion%")
                    {
                        ver2 = new Version(Application.ProductVersion);
                        Doc2.DocumentElement.Attributes["DocumentVersion"].Value = ver2.ToString();
                    }
                    else
                    {
                        ver2 = new Version(v2);
                    }
                    // Parts compare numerically, e.g. "1.2.0" against "1.10.0" gives -1, so the
                    // method returns 2.
                    int res = ver1.CompareTo(ver2);
                    switch (res)
                    {
                        case -1: //Doc#1 < Doc#2
                            return 2;
                        case 0: //Doc#1 = Doc#2
                            return 0;
                        case 1: //Doc#1 > Doc#2
                            return 1;
                        default:
                            return 0;
                    }
                }
                return 1; // Doc2 не имеет версии
            }
            return -1; // Doc1 не имеет версии
        }

        #endregion
    }
}
