/*
 * Saves an XmlDocument to a path without replacing the target with an unverified file. Each
 * attempt writes the document, indented, to a fresh temp file, then reloads it and checks that the
 * root element is named rootNode. Only after that check is the temp file copied over the path. Up
 * to three attempts are made, all errors except thread aborts are swallowed, and the result tells
 * whether one attempt succeeded.
 */
using System.IO;
using System.Xml;
using System;

namespace Torsalin.Common.IO
{
    public class XmlUtils
    {
        public static bool XmlDocumentSafeSave(XmlDocument doc, string path, string rootNode, string encodingName = null)
        {
            bool ret = false;
            // Attempt budget: the loop runs at most three times and stops early once ret is true.
            int count = 3;
            while (!ret && count > 0)
                {
                    count--;
                    string tmpfilename = null;
                    try
                        {
                            tmpfilename = Path.GetTempFileName();
                            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
                            if (!string.IsNullOrEmpty(encodingName))
                                {
                                    try
                                        {
                                            // encodingName is looked up as a static property of
                                            // Encoding, such as "Unicode" or "ASCII". An unknown
                                            // name makes GetProperty return null, the call throws,
                                            // and UTF-8 is kept.
                                            encoding = typeof(System.Text.Encoding).GetProperty(encodingName).GetValue(null, null) as System.Text.Encoding;
                                        }
                                    catch (System.Threading.ThreadAbortException) { throw; }
                                    catch { }
                                }
                            using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(tmpfilename, encoding))
                                {
                                    writer.Formatting = System.Xml.Formatting.Indented;
                                    // The caller's document is changed: an existing declaration
                                    // gets the chosen encoding, or a new declaration with
                                    // standalone="yes" is inserted before the root. A document
                                    // with no nodes throws here, which abandons the attempt.
                                    if (doc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                                    {
                                        ((XmlDeclaration)doc.FirstChild).Encoding = encoding. WebName;
                                    }
                                    else
                                    {
                                        XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
                                        xmldecl.Encoding = encoding.WebName;
                                        xmldecl. Standalone = "yes";
                                        XmlElement root = doc.DocumentElement;
                                        doc.InsertBefore(xmldecl, root);
                                    }
                                    doc.WriteContentTo(writer);
                                }
                            XmlDocument testDoc = new XmlDocument();
                            // With no resolver, loading the check copy does not fetch external
                            // DTDs or entities.
                            testDoc.XmlResolver = null;
                            testDoc.Load (tmpfilename);
                            XmlElement root2 = testDoc.DocumentElement;
                            if (root2 == null || root2.Name != rootNode)
                                continue;
                            File.Copy(tmpfilename, path, true);
                            try
                                {
                                    File.Delete(tmpfilename);
                                }
                            catch (System.Threading.ThreadAbortException) { throw; }
                            catch (Exception) { }
                            ret = true;
                        }
                    catch (System.Threading.ThreadAbortException) { throw; }
                    catch (Exception)
                        {
                            try
                                {
                                    if (File.Exists(tmpfilename))
                                        File.Delete(tmpfilename);
                                }
                            catch (System.Threading.ThreadAbortException) { throw; }
                            catch (Exception) { }
                        }
                }
            return ret;
        }
    }
}
