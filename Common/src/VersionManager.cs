/*
 * Reads update packages, reports the installed program version and checks a local database for
 * newer updates. A package file is LZMA-compressed. GetSinglePackageInfo decompresses it into
 * memory and walks the result with ReadObject, which decodes big-endian integers and
 * length-prefixed strings and byte arrays in the layout WriteObject produces. The entry named
 * "desc" holds XML whose Version, NeedVersion, Description and Distributor elements fill an
 * UpdatePackageInfo. GetVersionByDirectory finds the highest file version among the company's
 * binaries, and IsThereNewUpdates compares the stored last-update version with each row of the
 * Updates table.
 */
using Sets;
using SevenZip.Compression.LZMA;
using DataBaseSQLite;
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using IO = System.IO;

namespace Common
{
    public class VersionManager
    {
        #region Конструктор

        public VersionManager() 
        {
            
        }

        #endregion

        #region Одиночные пакеты


        /// <summary>
        /// Returns null when the package has no "desc" entry or when its XML cannot be read. A
        /// failure while opening or decompressing the file is not caught here.
        /// </summary>
        public UpdatePackageInfo GetSinglePackageInfo(string sPath)
        {
            MemoryStream mStr;
            string Temp;
            using (FileStream Fst = new FileStream(sPath, FileMode.Open))
            {
                // The file starts with a 5-byte block of LZMA decoder properties.
                byte[] Prop = new byte[5];
                Fst.Read(Prop, 0, 5);

                Decoder Dec = new Decoder();
                Dec.SetDecoderProperties(Prop);

                long Len = 0;
                // The next 8 bytes are the uncompressed length, least significant byte first. Byte
                // i is shifted by 8*i, so the bytes 00 10 00 00 00 00 00 00 give 0x1000, which is
                // 4096.
                for (int i = 0; i < 8; ++i)
                {
                    int v = Fst.ReadByte();
                    Len |= ((long)(Byte)v) << (8 * i);
                }


                // Everything after the 13-byte header is compressed input.
                long CompSize = Fst.Length - Fst.Position;
                mStr = new MemoryStream();

                Dec.Code(Fst, mStr, CompSize, Len, null);

                Fst.Close();
            }

            // The decoder leaves the memory stream positioned at its end, so it must be rewound
            // before the payload is parsed.
            mStr.Seek(0, System.IO.SeekOrigin.Begin);
            if (mStr != null)
            {
                // The leading string is read only to move past it. The Int32 that follows is the
                // number of entries.
                Temp = ReadObject(mStr, "String").ToString();
                int Files = Convert.ToInt32(ReadObject(mStr, "Int32"));
                for (int i = 0; i < Files; i++)
                {
                    // Each entry is a name string followed by a length-prefixed byte array. The
                    // bytes are read even for entries that are skipped, which keeps the position
                    // aligned with the next entry.
                    Temp = ReadObject(mStr, "String").ToString();
                    byte[] retBuff = (byte[])ReadObject(mStr, "Byte[]");

                    // The first "desc" entry ends the scan. If an element is missing, indexing the
                    // empty node list yields null and reading InnerText throws, so the catch below
                    // returns null.
                    if (Temp == "desc")
                    {
                        try
                        {
                            XmlDocument xmlDl = new XmlDocument();
                            xmlDl.LoadXml(System.Text.Encoding.Default.GetString(retBuff));
                            UpdatePackageInfo updateInfo = new UpdatePackageInfo()
                            {
                                Version = xmlDl.GetElementsByTagName("Version")[0].InnerText,
                                NeedVersion = xmlDl.GetElementsByTagName("NeedVersion")[0].InnerText,
                                Description = xmlDl.GetElementsByTagName("Description")[0].InnerText,
                                Distributor = xmlDl.GetElementsByTagName("Distributor")[0].InnerText,                                
                            };
                            return updateInfo;
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }
                }
                // Reached only when no entry was named "desc".
                mStr.Close();
            }
            return null;
        }

        public void GetInstalledPackagesList()
        {
            // Built by plain concatenation, so AppPath must already end with a directory
            // separator.
            string versionsFolder = Sets.GlobSet.AppPath + "Versions";

            if (Directory.Exists(versionsFolder))
            {

            }

        }

        public void GetInstalledPackageInformations()
        {

        }

        /// <summary>
        /// Processes are first matched by name, then killed only when their executable path
        /// contains the full application path, so copies running from other folders keep running.
        /// For each killed process the result gets "StartProg=" + its executable path + ";".
        /// </summary>
        internal string KillModuleProcesses()
        {
            Process[] procceses = null;
            string sReStartPrograms = "";
            procceses = System.Diagnostics.Process.GetProcessesByName("Server");            
            if (procceses != null && procceses.Length > 0)
            {
                for (int i = 0; i < procceses.Length; i++)
                {
                    if (procceses[i].MainModule.FileName.Contains(System.IO.Path.GetFullPath(Sets.GlobSet.AppPath)))
                    {
                        sReStartPrograms += "StartProg=" + procceses[i].MainModule.FileName + ";";
                        procceses[i].Kill();
                    }
                }
            }
            procceses = System.Diagnostics.Process.GetProcessesByName("rserver");
            if (procceses != null && procceses.Length > 0)
            {
                for (int i = 0; i < procceses.Length; i++)
                {
                    if (procceses[i].MainModule.FileName.Contains(System.IO.Path.GetFullPath(Sets.GlobSet.AppPath)))
                    {
                        sReStartPrograms += "StartProg=" + procceses[i].MainModule.FileName + ";";
                        procceses[i].Kill();
                    }
                }
            }
            return sReStartPrograms;
        }

        #endregion


        #region Функции


        public string GetLastUpdateID()
        {
            string result = VDB.GetSystemValue("LastSetUpdate", "1.0.0.0");
            if (result == "1.0.0.0")
            {
                VDB.SetSystemValue("LastSetUpdate", "1.0.0.0");
            }
            return result;
        }

        /// <summary>
        /// Returns null when the application folder has no qualifying binaries.
        /// </summary>
        public string GetCurrentVersion()
        {
            Version version = GetVersionByDirectory(GlobSet.AppPath);
            return version != null ? version.ToString() : null;
        }

        /// <summary>
        /// Searches all subfolders. The extension test is case-sensitive, so a file ending in
        /// ".DLL" is skipped. Files with .xlt, .ini or .ico pass the filter but never add a
        /// version, because only .dll and .exe files are examined. The CompanyName must exactly
        /// equal a listed name.
        /// </summary>
        public Version GetVersionByDirectory(string Path)
        {
            string[] FilePaths = Directory.GetFiles(Path, "*.*", SearchOption.AllDirectories);
            string[] ExcludeIndexers = { ".vshost.exe" };
            string[] IncludeExtensions = { ".dll", ".xlt", ".exe", ".ini", ".ico" };
            string[] DistributorIndexers = { "TORSALIN" };
            Version CurrentVersion = null;
            foreach (string FilePath in FilePaths)
            {
                string Extension = IO.Path.GetExtension(FilePath);
                if (Array.IndexOf(IncludeExtensions, Extension) >= 0)
                {
                    bool Ok = true;
                    foreach (string ExcludeIndexer in ExcludeIndexers)
                    {
                        if (FilePath.EndsWith(ExcludeIndexer))
                        {
                            Ok = false;
                            break;
                        }
                    }
                    if (Ok)
                    {
                        if (Extension.ToLower() == ".dll" || Extension.ToLower() == ".exe")
                        {
                            FileVersionInfo FileInfo = FileVersionInfo.GetVersionInfo(FilePath);
                            if (Array.IndexOf(DistributorIndexers, FileInfo.CompanyName) >= 0)
                            {
                                Version FileVersion = new Version(FileInfo.FileMajorPart, FileInfo.FileMinorPart, FileInfo.FileBuildPart, FileInfo.FilePrivatePart);
                                if (FileVersion.CompareTo(CurrentVersion) == 1) CurrentVersion = FileVersion;
                            }
                        }
                    }
                }
            }
            return CurrentVersion;
        }

        /// <summary>
        /// Both strings are parsed by Version, which throws on malformed text. The result is
        /// negative, zero or positive. "1.2" against "1.10" is negative because 2 &lt; 10. "1.2"
        /// against "1.2.0" is also negative, because an absent build component counts as lower than
        /// 0.
        /// </summary>
        public int CompareVersions(string v1, string v2)
        {
            Version Installed = new Version(v1);
            Version Selected = new Version(v2);

            return Installed.CompareTo(Selected);
        }

        public bool IsThereNewUpdates()
        {
            string strVersion = this.GetLastUpdateID();
            MyDataTable dt = VDB.SQLExec("select cVersion from Updates");
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (CompareVersions(strVersion, dt.GC(i, 0).ToString()) < 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Работа с байтовым массивом

        /// <summary>
        /// Chooses the encoding by the short runtime type name. Integers are written most
        /// significant byte first. The return value is the byte count, and with ReallyWrite false
        /// the call can size a value without writing. Types not listed write nothing and return 0.
        /// </summary>
        static int WriteObject(Stream streamout, Object obj, bool ReallyWrite)
        {
            String Type = obj.GetType().Name;
            switch (Type)
            {
                case "Int8":
                case "Byte":
                    if (ReallyWrite) streamout.WriteByte(Convert.ToByte(obj));
                    return 1;
                case "UInt16":
                    UInt16 u16 = (UInt16)obj;
                    if (ReallyWrite) streamout.Write(new byte[] { (byte)(u16 >> 8), (byte)(u16 & 255) }, 0, 2);
                    return 2;
                case "Int16":
                    Int16 i16 = (Int16)obj;
                    if (ReallyWrite) streamout.Write(new byte[] { (byte)(i16 >> 8), (byte)(i16 & 255) }, 0, 2);
                    return 2;
                case "UInt32":
                    UInt32 u32 = (UInt32)obj;
                    if (ReallyWrite)
                    {
                        streamout.WriteByte((byte)(u32 >> 0x18));
                        streamout.WriteByte((byte)(u32 >> 0x10));
                        streamout.WriteByte((byte)(u32 >> 8));
                        streamout.WriteByte((byte)u32);
                    }
                    return 4;
                case "Int32":
                    Int32 i32 = (Int32)obj;
                    if (ReallyWrite)
                    {
                        // 0x01020304 is written as the bytes 01 02 03 04.
                        byte[] buf = new byte[] { (byte)((i32 & 0xff000000) >> 24), (byte)((i32 & 0x00ff0000) >> 16), (byte)((i32 & 0x0000ff00) >> 8), (byte)(i32 & 0x000000ff) };
                        streamout.Write(buf, 0, 4);
                    }
                    return 4;
                case "Int64":
                    long i64 = (long)obj;
                    if (ReallyWrite)
                    {
                        streamout.WriteByte((byte)(i64 >> 0x38));
                        streamout.WriteByte((byte)(i64 >> 0x30));
                        streamout.WriteByte((byte)(i64 >> 40));
                        streamout.WriteByte((byte)(i64 >> 0x20));
                        streamout.WriteByte((byte)(i64 >> 0x18));
                        streamout.WriteByte((byte)(i64 >> 0x10));
                        streamout.WriteByte((byte)(i64 >> 8));
                        streamout.WriteByte((byte)i64);
                    }
                    return 8;
                case "String":
                    // Strings are encoded with Encoding.Default and stored as a byte array: a
                    // 4-byte length and then the bytes, so "abc" takes 7 bytes.
                    byte[] str = System.Text.Encoding.Default.GetBytes(obj.ToString());
                    return WriteObject(streamout, str, ReallyWrite);
                case "Byte[]":
                    WriteObject(streamout, ((byte[])obj).Length, true);
                    for (int i = 0; i < ((byte[])obj).Length; i++)
                        streamout.WriteByte(((byte[])obj)[i]);
                    return 4 + ((byte[])obj).Length;
                case "Decimal":
                    // Trailing zeros after a comma are trimmed, and then a bare trailing comma is
                    // removed. For example, "12,500" becomes "12,5" and "3,00" becomes "3". The
                    // trimming depends on the current culture writing a comma, so text with a
                    // period keeps its zeros.
                    string value = ((decimal)obj).ToString();
                    while (value.EndsWith("0") && value.IndexOf(',') > -1) value = value.Substring(0, value.Length - 1);
                    if (value.EndsWith(",")) value = value.Substring(0, value.Length - 1);
                    return WriteObject(streamout, value, ReallyWrite);
                case "Boolean":
                    if (ReallyWrite) streamout.WriteByte(((Boolean)obj) ? Convert.ToByte(1) : Convert.ToByte(0));
                    return 1;
                case "Double":
                    Double dval = (Double)obj;
                    // Stored as text in the current culture, so ReadObject parses it back with
                    // Double.Parse.
                    return WriteObject(streamout, dval.ToString(), ReallyWrite);
            }
            return 0;
        }

        /// <summary>
        /// Mirrors WriteObject's layout. A leading "System." is stripped, so full type names such
        /// as "System.Int32" also work. bytesread reports how many bytes were consumed. Unknown
        /// types return null and report 0.
        /// </summary>
        static object ReadObject(Stream streamin, string ObjectType, out int bytesread)
        {
            if (ObjectType.StartsWith("System.")) ObjectType = ObjectType.Substring(7);
            switch (ObjectType)
            {
                case "Int8":
                case "Byte":
                    bytesread = 1;
                    return Convert.ToByte(streamin.ReadByte());
                case "Int16":
                    bytesread = 2;
                    // The high byte comes first, so the bytes 01 02 give 258.
                    return Convert.ToInt16((streamin.ReadByte() * 256) + streamin.ReadByte());
                case "Int32":
                    bytesread = 4;
                    byte[] buff = new byte[4];
                    streamin.Read(buff, 0, 4);
                    // The bytes 00 00 01 00 give 256.
                    return Convert.ToInt32((buff[0] << 24) + (buff[1] << 16) + (buff[2] << 8) + (buff[3]));
                case "Int64":
                    bytesread = 8;
                    byte[] buff2 = new byte[8];
                    streamin.Read(buff2, 0, 8);
                    return Convert.ToInt64(((long)buff2[0] << 56) + ((long)buff2[1] << 48) + ((long)buff2[2] << 40) + ((long)buff2[3] << 32) + ((long)buff2[4] << 24) + (buff2[5] << 16) + ((long)buff2[6] << 8) + (buff2[7]));
                case "String":
                    bytesread = 0;
                    byte[] buff3 = (byte[])ReadObject(streamin, "Byte[]", out bytesread);
                    // Decoded with Encoding.Default, the same encoding the writer uses.
                    return System.Text.Encoding.Default.GetString(buff3);
                case "Byte[]":
                    // bytesread starts at 4 from the length prefix and grows by one per content
                    // byte, giving 4 + len in total.
                    int len = (int)ReadObject(streamin, "Int32", out bytesread);
                    byte[] buf = new byte[len];
                    for (int i = 0; i < len; i++)
                    {
                        buf[i] = (byte)ReadObject(streamin, "Byte");
                        bytesread++;
                    }
                    return buf;
                case "Decimal":
                    string s = (string)ReadObject(streamin, "String", out bytesread);
                    decimal d = 0;
                    // Unparsable text returns null instead of throwing. Parsing uses the current
                    // culture, matching how the value was written.
                    if (decimal.TryParse(s, out d)) return decimal.Parse(s);
                    return null;
                case "Boolean":
                    bytesread = 1;
                    // Any byte other than 1, including -1 at the end of the stream, reads as
                    // false.
                    return streamin.ReadByte() == 1;
                case "Double":
                    return Double.Parse((string)ReadObject(streamin, "String", out bytesread));
                default:
                    bytesread = 0;
                    return null;
            }
        }

        /// <summary>
        /// Overload for callers that do not need the byte count. GetSinglePackageInfo uses it.
        /// </summary>
        static object ReadObject(Stream streamin, string ObjectType)
        {
            int bytesread;
            return ReadObject(streamin, ObjectType, out bytesread);
        }
        #endregion
    }
}
