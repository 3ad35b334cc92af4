/*
 * Builds, opens, installs and compares update packages (.upd) from a Windows Forms window. Saving
 * serializes a header version string, an entry count, a "desc" entry holding the description text,
 * and then one name/bytes pair per file of virtualFolder1 into memory through WriteObject. That
 * buffer is LZMA-compressed into the file after 5 coder property bytes and an 8-byte uncompressed
 * length. Loading reverses these steps with ReadObject, putting "desc" back into the text box and
 * each other entry into a temp file added to virtualFolder1. Applying reuses loading and then
 * copies those files into the program folder, while analysis compares two directory trees and
 * fills the version tag of the description template.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DataBaseSQLite;
using SevenZip.Compression.LZMA;
using System.Diagnostics;
using Debuger;
using System.Collections.Specialized;
using System.Text;
using SevenZip;
using System.Collections.Generic;
using Common.MsgBox;
using Common.CustomControls.VirtualFolder;

namespace Common.Versions
{
    public class UpdateMakerForm : Form
    {
        readonly StringCollection RealFileNames = new StringCollection();
        private System.ComponentModel.IContainer components;
        private Button btnAddFile;
        private OpenFileDialog openFileDialog1;
        private TextBox txtDescriptionXML;
        private GroupBox groupBox1;
        private Button btnRemoveFile;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem файлToolStripMenuItem;
        private ToolStripMenuItem загрузитьToolStripMenuItem;
        private ToolStripMenuItem сохранитьToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem закрытьToolStripMenuItem;
        private SaveFileDialog saveFileDialog1;
        private ToolStripMenuItem применитьОбновлениеToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem анализToolStripMenuItem;
        /// <summary>
        /// Holds the package files: AllVirtualFilesList gives the names inside the package and
        /// AllRealList gives the disk file for each name at the same index.
        /// </summary>
        private VirtualFolder virtualFolder1;

        public UpdateMakerForm()
        {
            InitializeComponent();
            var xyu = DataBaseSQLite.VDB.SQLExec("select * from Updates order by dDate Desc limit 1");
            if (xyu != null && xyu.Rows.Count > 0)
            {
                Version ver = new Version(xyu.GC(0, "cVersion").ToString());
                ver = new Version(ver.Major, ver.Minor, ver.Build + 1, ver.Revision);
                txtDescriptionXML.Text = txtDescriptionXML.Text.Replace("<Version></Version>", "<Version>" + ver.ToString() + "</Version>");
            }
            else
            {
                txtDescriptionXML.Text = txtDescriptionXML.Text.Replace("<Version></Version>", "<Version>1.0.1.0</Version>");
            }

        }

        private void txtDescriptionXML_TextChanged(object sender, EventArgs e)
        {

        }

        private void сохранитьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Filter = "Файл обновления|*.upd";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The FileStream below opens with FileMode.CreateNew, which throws if the file
                // exists, so a file chosen for overwrite is removed first.
                File.Delete(saveFileDialog1.FileName);
                Stream streamout = new MemoryStream();

                if (streamout != null)
                {
                    // Layout read back by загрузить: a header string, the entry count, then
                    // entries as name and byte array. The count is the file count plus one for the
                    // "desc" entry, which comes first, and names and real paths are paired by
                    // index.
                    WriteObject(streamout, "1.0", true);
                    WriteObject(streamout, Convert.ToInt32(virtualFolder1.AllVirtualFilesList.Length + 1), true);
                    WriteObject(streamout, "desc", true);
                    WriteObject(streamout, Encoding.Default.GetBytes(txtDescriptionXML.Text), true);
                    for (int j = 0; j < virtualFolder1.AllVirtualFilesList.Length; ++j)
                    {
                        WriteObject(streamout, virtualFolder1.AllVirtualFilesList[j], true);
                        WriteObject(streamout, File.ReadAllBytes(virtualFolder1.AllRealList[j]), true);
                    }
                    // Rewinds so the encoder reads the buffer from its start.
                    streamout.Seek(0, SeekOrigin.Begin);
                }

                Stream strm = new FileStream(saveFileDialog1.FileName, FileMode.CreateNew);

                // 1 << 23 gives an 8 MiB dictionary.
                Int32 dictionary = 1 << 23;
                Int32 posStateBits = 2;
                Int32 litContextBits = 3; // for normal files
                Int32 litPosBits = 0;
                Int32 algorithm = 2;
                Int32 numFastBytes = 128;

                string mf = "bt4";
                // No end marker is written, so the decoder needs the uncompressed length stored
                // after the properties.
                bool eos = false;

                CoderPropID[] propIDs = new CoderPropID[] { CoderPropID.DictionarySize, CoderPropID.PosStateBits, CoderPropID.LitContextBits, CoderPropID.LitPosBits, CoderPropID.Algorithm, CoderPropID.NumFastBytes, CoderPropID.MatchFinder, CoderPropID.EndMarker };
                object[] properties = new object[] { (Int32)(dictionary), posStateBits, litContextBits, litPosBits, algorithm, numFastBytes, mf, eos };

                SevenZip.Compression.LZMA.Encoder encoder = new SevenZip.Compression.LZMA.Encoder();
                encoder.SetCoderProperties(propIDs, properties);

                // File header: 5 coder property bytes, then the buffer length as 8 bytes, least
                // significant first; a length of 300 is written 2C 01 00 00 00 00 00 00.
                encoder.WriteCoderProperties(strm);
                Int64 fileSize = streamout.Length;
                for (int i = 0; i < 8; i++)
                    strm.WriteByte((Byte)(fileSize >> (8 * i)));
                // Sizes of -1 make the encoder read the input stream to its end.
                encoder.Code(streamout, strm, -1, -1, null);
                streamout.Close();
                streamout.Dispose();
                strm.Close();
                strm.Dispose();
            }
        }

        private void загрузитьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = "Файл обновления|*.upd";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Stream streamout = new MemoryStream();
                FileStream strmout = new FileStream(openFileDialog1.FileName, FileMode.Open);
                // Reads the header written by сохранить: 5 property bytes, then the 8-byte
                // little-endian uncompressed length; all bytes after them are compressed data.
                byte[] properties = new byte[5];
                strmout.Read(properties, 0, 5);
                SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();
                decoder.SetDecoderProperties(properties);

                Int64 outSize = 0;
                for (int i = 0; i < 8; i++)
                {
                    int v = strmout.ReadByte();
                    outSize |= ((Int64)(Byte)v) << (8 * i);
                }
                var inSize = strmout.Length - strmout.Position;
                // Decodes exactly outSize bytes into memory, which is then rewound for ReadObject.
                decoder.Code(strmout, streamout, inSize, outSize, null);
                strmout.Close();
                strmout.Dispose();
                streamout.Seek(0, SeekOrigin.Begin);
                if (streamout != null)
                {
                    // Replaces the current file list; the header version string is read first
                    // because it precedes the count.
                    virtualFolder1.Clear();
                    string version = ReadObject(streamout, "String").ToString();
                    Int32 countmass = Convert.ToInt32(ReadObject(streamout, "Int32"));
                    for (int i = 0; i < countmass; i++)
                    {
                        string fn = ReadObject(streamout, "String").ToString();
                        byte[] fout = (byte[])ReadObject(streamout, "Byte[]");
                        // The "desc" entry restores the description text; every other entry goes
                        // to a new temp file whose path becomes the real file behind its name.
                        // Names and text use Encoding.Default, as on the save side.
                        if (fn == "desc")
                        {
                            txtDescriptionXML.Text = Encoding.Default.GetString(fout);
                        }
                        else
                        {
                            string ff = System.IO.Path.GetTempFileName();
                            System.IO.File.WriteAllBytes(ff, fout);

                            virtualFolder1.AddVirtualFile(fn, ff);
                        }
                    }
                    streamout.Close();
                    streamout.Dispose();
                }
            }
        }

        /// <summary>
        /// Serializes obj by its runtime type name in big-endian order and returns the bytes it
        /// takes; with ReallyWrite false most cases only measure. Strings, Decimal and Double
        /// become Encoding.Default byte arrays, written as a 4-byte length then the bytes, so "ab"
        /// on a single-byte code page gives 00 00 00 02 61 62. Types not listed write nothing and
        /// return 0.
        /// </summary>
        private static Int32 WriteObject(Stream streamout, Object obj, Boolean ReallyWrite)
        {
            string objtype = obj.GetType().Name;
            switch (objtype)
            {
                case "Int8":
                case "Byte":
                    if (ReallyWrite)
                    {
                        streamout.WriteByte(Convert.ToByte(obj));
                    }
                    return 1;
                case "UInt16":
                    UInt16 ret16 = (UInt16)obj;
                    if (ReallyWrite)
                    {
                        streamout.Write(new byte[] { (byte)(ret16 >> 8), (byte)(ret16 & 0xff) }, 0, 2);
                    }
                    return 2;
                case "Int16":
                    Int16 reti16 = (Int16)obj;
                    if (ReallyWrite)
                    {
                        streamout.Write(new byte[] { (byte)(reti16 >> 8), (byte)(reti16 & 0xff) }, 0, 2);
                    }
                    return 2;
                case "UInt32":
                    UInt32 ret32 = (UInt32)obj;
                    if (ReallyWrite)
                    {
                        streamout.WriteByte((byte)(ret32 >> 0x18));
                        streamout.WriteByte((byte)(ret32 >> 0x10));
                        streamout.WriteByte((byte)(ret32 >> 8));
                        streamout.WriteByte((byte)ret32);
                    }
                    return 4;
                case "Int32":
                    Int32 reti32 = (Int32)obj;

                    if (ReallyWrite)
                    {
                        // The uint masks promote the value to long, so a negative value still
                        // yields its four bytes: 258 gives 00 00 01 02 and -1 gives FF FF FF FF.
                        byte[] word = new byte[] { 
                            (byte)((reti32 & 0xff000000) >> 0x18), 
                            (byte)((reti32 & 0x00ff0000) >> 0x10), 
                            (byte)((reti32 & 0x0000ff00) >> 0x08),
                            (byte)((reti32 & 0x000000ff)) 
                        };
                        streamout.Write(word, 0, 4);
                    }
                    return 4;
                case "Int64":
                    Int64 ret64 = (Int64)obj;
                    if (ReallyWrite)
                    {
                        streamout.WriteByte((byte)(ret64 >> 0x38));
                        streamout.WriteByte((byte)(ret64 >> 0x30));
                        // 40 is 0x28, the third byte from the top.
                        streamout.WriteByte((byte)(ret64 >> 40));
                        streamout.WriteByte((byte)(ret64 >> 0x20));
                        streamout.WriteByte((byte)(ret64 >> 0x18));
                        streamout.WriteByte((byte)(ret64 >> 0x10));
                        streamout.WriteByte((byte)(ret64 >> 8));
                        streamout.WriteByte((byte)ret64);
                    }
                    return 8;
                case "String":
                    byte[] ba = Encoding.Default.GetBytes(obj.ToString());
                    return WriteObject(streamout, ba, ReallyWrite);
                case "Byte[]":
                    Int32 inttype = WriteObject(streamout, ((Byte[])obj).Length, true);
                    for (int i = 0; i < ((Byte[])obj).Length; i++)
                    {
                        streamout.WriteByte((((Byte[])obj)[i]));
                    }
                    // Size is the 4-byte length prefix plus the data.
                    return 4 + ((Byte[])obj).Length;
                case "Decimal":
                    Decimal dm = (Decimal)obj;
                    string dmk = dm.ToString();
                    // Drops trailing zeros only when the text has a comma decimal separator:
                    // "12,500" becomes "12,5" and "3,000" becomes "3", while "100" keeps its
                    // zeros. Under a culture with a dot separator nothing is cut.
                    while (dmk.EndsWith("0") && dmk.IndexOf(',') > -1)
                    {
                        dmk = dmk.Substring(0, dmk.Length - 1);
                    }
                    if (dmk.EndsWith(","))
                    {
                        dmk = dmk.Substring(0, dmk.Length - 1);
                    }
                    return WriteObject(streamout, dmk, ReallyWrite);
                case "Boolean":
                    if (ReallyWrite)
                    {
                        streamout.WriteByte(((Boolean)obj) ? Convert.ToByte(1) : Convert.ToByte(0));
                    }
                    return 1;
                case "Double":
                    Double vdouble = (Double)obj;
                    // Uses the current culture's formatting, which ReadObject parses back with
                    // Double.Parse in the current culture.
                    return WriteObject(streamout, vdouble.ToString(), ReallyWrite);
            }
            return 0;
        }

        /// <summary>
        /// Reads a value written by WriteObject, with the type named as a string with or without
        /// the "System." prefix, and reports in bytesread how many bytes the value took. Unknown
        /// type names read nothing and give null with bytesread 0.
        /// </summary>
        private static object ReadObject(Stream streamin, string ObjectType, out Int32 bytesread)
        {
            if (ObjectType.StartsWith("System.")) { ObjectType = ObjectType.Substring(7); }
            switch (ObjectType)
            {
                case "Int8":
                case "Byte":
                    bytesread = 1;
                    // ReadByte gives -1 at the end of the stream, which Convert.ToByte rejects
                    // with an OverflowException.
                    return Convert.ToByte(streamin.ReadByte());
                case "Int16":
                    bytesread = 2;
                    return Convert.ToInt16((streamin.ReadByte() * 256) + streamin.ReadByte());
                case "Int32":
                    bytesread = 4;
                    var bytes = new byte[4];
                    streamin.Read(bytes, 0, 4);
                    // Big-endian: 00 00 01 02 gives 258.
                    return Convert.ToInt32((bytes[0] << 24) + (bytes[1] << 16) + (bytes[2] << 8) + bytes[3]);
                case "Int64":
                    bytesread = 8;
                    var bytes64 = new byte[8];
                    streamin.Read(bytes64, 0, 8);
                    return Convert.ToInt64(((Int64)bytes64[0] << 56) + ((Int64)bytes64[1] << 48) + ((Int64)bytes64[2] << 40) + ((Int64)bytes64[3] << 32) + (bytes64[4] << 24) + (bytes64[5] << 16) + ((Int64)bytes64[6] << 8) + bytes64[7]);
                case "String":
                    int bytesread2;
                    byte[] ba = (byte[])ReadObject(streamin, "Byte[]", out bytesread2);
                    bytesread = bytesread2;
                    return Encoding.Default.GetString(ba);
                case "Byte[]":
                    // The 4-byte length prefix sets bytesread to 4 and each following byte adds
                    // one, so a 2-byte array reports 6.
                    int count = (int)ReadObject(streamin, "Int32", out bytesread);
                    Byte[] btmass = new Byte[count];
                    for (int i = 0; i < count; i++)
                    {
                        btmass[i] = (Byte)ReadObject(streamin, "Byte");
                        bytesread++;
                    }
                    return btmass;
                case "Decimal":
                    string dml = (string)ReadObject(streamin, "String", out bytesread);
                    decimal dc;
                    // Parsing follows the current culture; text it cannot parse yields null rather
                    // than an exception.
                    if (decimal.TryParse(dml, out dc))
                    {
                        return decimal.Parse(dml);
                    }
                    else
                    {
                        return null;
                    }
                case "Boolean":
                    bytesread = 1;
                    // Only the byte 1 reads as true; any other value, including -1 at end of
                    // stream, is false.
                    return (streamin.ReadByte() == 1) ? true : false;
                case "Double":
                    return Double.Parse((string)ReadObject(streamin, "String", out bytesread));
            }
            bytesread = 0;
            return null;

        }
        /// <summary>
        /// Same read without the byte count.
        /// </summary>
        private static object ReadObject(Stream streamin, string ObjectType)
        {
            Int32 indisk;
            return ReadObject(streamin, ObjectType, out indisk);
        }

        private void btnAddFile_Click(object sender, EventArgs e)
        {
            // The dialog is shared with loading, which sets the .upd filter, so the filter is
            // reset here before picking arbitrary files.
            openFileDialog1.Filter = "Все файлы|*.*";
            openFileDialog1.Multiselect = true;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                virtualFolder1.AddFiles(openFileDialog1.FileNames);
            }
        }

        private void btnRemoveFile_Click(object sender, EventArgs e)
        {
            virtualFolder1.Delete();
        }

        /// <summary>
        /// Applies a package: it is chosen and loaded as "Загрузить" loads it, the module servers
        /// running from the program folder are stopped while its files are written there and
        /// started again, and its version is recorded as the last applied update (LastSetUpdate)
        /// and as a row of Updates.
        /// </summary>
        private void применитьОбновлениеToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Cleared first so a cancelled dialog in загрузить leaves it empty and the method
            // stops before touching any file.
            openFileDialog1.FileName = "";
            загрузитьToolStripMenuItem_Click(sender, e);
            if (openFileDialog1.FileName == "")
                return;
            VersionManager vm = new VersionManager();
            UpdatePackageInfo info = vm.GetSinglePackageInfo(openFileDialog1.FileName);
            // Processes are stopped before files are copied. The returned text is split on ';' and
            // each entry loses a "StartProg=" prefix, leaving the program path that is started
            // after copying.
            string restart = vm.KillModuleProcesses();
            string[] names = virtualFolder1.AllVirtualFilesList;
            string[] files = virtualFolder1.AllRealList;
            for (int j = 0; j < names.Length; ++j)
            {
                // Virtual names are appended to AppPath without adding a separator;
                // CreateDirectory makes any missing subfolders and Copy overwrites existing files.
                string target = Sets.GlobSet.AppPath + names[j];
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(files[j], target, true);
            }
            foreach (string prog in restart.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                Process.Start(prog.Substring("StartProg=".Length));
            // Recorded only after copying and restarting; the new Updates row stamped with the
            // current time is what the constructor reads next to propose the following build.
            VDB.SetSystemValue("LastSetUpdate", info.Version);
            System.Collections.Hashtable ht = new System.Collections.Hashtable();
            ht.Add("cVersion", info.Version);
            ht.Add("dDate", DateTime.Now);
            VDB.InsertInto("Updates", ref ht);
            MsgBox.MsgBox.Show(this, "Обновление " + info.Version + " установлено");
        }

        private void закрытьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Compares a candidate tree (first prompt) with the running one (second prompt), shows the
        /// highest file version found in each, then shows the version VersionManager gives for the
        /// candidate folder and fills an empty version tag with it. Only files whose extension is
        /// in roshash, matched case-sensitively, and whose path does not end in ".vshost.exe" are
        /// examined; versions count only for .dll and .exe files whose CompanyName is in inccomp.
        /// </summary>
        private void анализToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Version origversion = null;
            Version updversion = null;
            var exclresh = new string[] { ".vshost.exe" };

            var roshash = new string[] { ".dll", ".xlt", ".exe", ".ini", ".ico" };
            var inccomp = new string[] { "TORSALIN" };

            string dir1 = InputBox.Show("");

            if (!string.IsNullOrEmpty(dir1))
            {
                string dir2 = InputBox.Show("");

                if (!string.IsNullOrEmpty(dir2))
                {
                    // dir2 must end in a backslash because relative paths are appended to it
                    // directly.
                    if (!dir2.EndsWith("\\")) dir2 += "\\";

                    StringCollection sc = new StringCollection();

                    var files1 = Directory.GetFiles(dir1, "*.*", SearchOption.AllDirectories);
                    var files2 = Directory.GetFiles(dir2, "*.*", SearchOption.AllDirectories);

                    foreach (string v1 in files1)
                    {
                        string ext = Path.GetExtension(v1);
                        if (Array.IndexOf(roshash, ext) >= 0)
                        {
                            bool isb = true;
                            foreach (string eprof in exclresh)
                            {
                                if (v1.EndsWith(eprof))
                                {
                                    isb = false;
                                    break;
                                }
                            }

                            if (isb)
                            {

                                if (ext.ToLower() == ".dll" || ext.ToLower() == ".exe")
                                {
                                    var fvi = FileVersionInfo.GetVersionInfo(v1);
                                    if (Array.IndexOf(inccomp, fvi.CompanyName) >= 0)
                                    {
                                        var gv = new Version(fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
                                        // Version.CompareTo(null) returns 1, so the first matching
                                        // file always sets the maximum.
                                        if (gv.CompareTo(origversion) == 1)
                                        {
                                            origversion = gv;
                                        }

                                    }
                                }

                                // Cuts the dir1 prefix and the separator after it. A trailing
                                // backslash on dir1 is ignored, e.g. "C:\new" and
                                // "C:\new\bin\a.dll" give "bin\a.dll", and with dir2 "C:\old\" the
                                // counterpart is "C:\old\bin\a.dll".
                                var corelfile = v1.Substring(dir1.TrimEnd('\\').Length + 1);
                                string v2 = dir2 + corelfile;

                                // Exact, case-sensitive lookup among the paths returned for dir2;
                                // a candidate file with no counterpart is collected as new.
                                if (Array.IndexOf(files2, v2) == -1)
                                {
                                    sc.Add(v1);
                                }
                                else
                                {
                                    if (ext.ToLower() == ".dll" || ext.ToLower() == ".exe")
                                    {
                                        var fvi = FileVersionInfo.GetVersionInfo(v2);
                                        if (Array.IndexOf(inccomp, fvi.CompanyName) >= 0)
                                        {
                                            var gv = new Version(fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
                                            // The running tree's version is taken only from files
                                            // present in both trees.
                                            if (gv.CompareTo(updversion) == 1)
                                            {
                                                updversion = gv;
                                            }

                                        }
                                    }

                                    var f1ln = new FileInfo(v1);
                                    var f2ln = new FileInfo(v2);
                                    // A differing length counts as changed. Equal length with
                                    // equal write time counts as unchanged without reading; equal
                                    // length with differing write time is compared byte by byte,
                                    // both streams advancing together since the lengths match.
                                    if (f1ln.Length == f2ln.Length)
                                    {
                                        if (File.GetLastWriteTime(v1) != File.GetLastWriteTime(v2))
                                        {
                                            FileStream fs1 = new FileStream(v1, FileMode.Open, FileAccess.Read);
                                            FileStream fs2 = new FileStream(v2, FileMode.Open, FileAccess.Read);
                                            bool b = true;
                                            while (fs1.Position < fs1.Length)
                                            {
                                                if (fs1.ReadByte() != fs2.ReadByte())
                                                {
                                                    b = false;
                                                    break;
                                                }
                                            }
                                            fs2.Close();
                                            fs1.Close();
                                            if (!b)
                                            {
                                                sc.Add(v1);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        sc.Add(v1);
                                    }
                                }
                            }
                        }
                    }

                    // Waits for OK so the wanted version can be installed before the candidate
                    // folder's version is read.
                    MsgBox.MsgBox.Show(this, "Версия работающей системы: " + Convert.ToString(updversion) + "\nВерсия кандидата: " + Convert.ToString(origversion) + "\n\nУстановите необходимую версию и нажмите ок");

                    var vm = new VersionManager();
                    var v2v = vm.GetVersionByDirectory(dir1);
                    MsgBox.MsgBox.Show(this, "Новая версия - " + Convert.ToString(v2v));
                    txtDescriptionXML.Text = txtDescriptionXML.Text.Replace("<Version></Version>", "<Version>" + Convert.ToString(v2v) + "</Version>");
                }
            }
        }

        private void btnRename_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Supplies a placeholder item "1" for every requested index.
        /// </summary>
        private void lstFiles_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = new ListViewItem("1");
        }

        private void lstFiles_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
        {

        }

        private void lstFiles_MouseDoubleClick(object sender, MouseEventArgs e)
        {

        }


        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // Frees the designer container's components only on an explicit Dispose, not from the
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateMakerForm));
            this.btnAddFile = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.txtDescriptionXML = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.virtualFolder1 = new Common.CustomControls.VirtualFolder.VirtualFolder();
            this.btnRemoveFile = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.файлToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.загрузитьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.сохранитьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.анализToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.применитьОбновлениеToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.закрытьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.groupBox1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnAddFile
            // 
            this.btnAddFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddFile.Location = new System.Drawing.Point(787, 19);
            this.btnAddFile.Name = "btnAddFile";
            this.btnAddFile.Size = new System.Drawing.Size(74, 23);
            this.btnAddFile.TabIndex = 1;
            this.btnAddFile.Text = "Добавить";
            this.btnAddFile.UseVisualStyleBackColor = true;
            this.btnAddFile.Click += new System.EventHandler(this.btnAddFile_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // txtDescriptionXML
            // 
            this.txtDescriptionXML.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescriptionXML.Location = new System.Drawing.Point(18, 27);
            this.txtDescriptionXML.Multiline = true;
            this.txtDescriptionXML.Name = "txtDescriptionXML";
            this.txtDescriptionXML.Size = new System.Drawing.Size(861, 287);
            this.txtDescriptionXML.TabIndex = 2;
            this.txtDescriptionXML.Text = resources.GetString("txtDescriptionXML.Text");
            this.txtDescriptionXML.TextChanged += new System.EventHandler(this.txtDescriptionXML_TextChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.virtualFolder1);
            this.groupBox1.Controls.Add(this.btnRemoveFile);
            this.groupBox1.Controls.Add(this.btnAddFile);
            this.groupBox1.Location = new System.Drawing.Point(12, 320);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(867, 240);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Файлы";
            // 
            // virtualFolder1
            // 
            this.virtualFolder1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.virtualFolder1.CurrentDirectory = "\\";
            this.virtualFolder1.Location = new System.Drawing.Point(6, 19);
            this.virtualFolder1.Name = "virtualFolder1";
            this.virtualFolder1.Size = new System.Drawing.Size(775, 212);
            this.virtualFolder1.TabIndex = 3;
            this.virtualFolder1.UseCompatibleStateImageBehavior = false;
            this.virtualFolder1.VirtualMode = true;
            // 
            // btnRemoveFile
            // 
            this.btnRemoveFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemoveFile.Location = new System.Drawing.Point(787, 48);
            this.btnRemoveFile.Name = "btnRemoveFile";
            this.btnRemoveFile.Size = new System.Drawing.Size(74, 23);
            this.btnRemoveFile.TabIndex = 1;
            this.btnRemoveFile.Text = "Удалить";
            this.btnRemoveFile.UseVisualStyleBackColor = true;
            this.btnRemoveFile.Click += new System.EventHandler(this.btnRemoveFile_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.файлToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(891, 24);
            this.menuStrip1.TabIndex = 4;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // файлToolStripMenuItem
            // 
            this.файлToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.загрузитьToolStripMenuItem,
            this.сохранитьToolStripMenuItem,
            this.toolStripMenuItem2,
            this.анализToolStripMenuItem,
            this.применитьОбновлениеToolStripMenuItem,
            this.toolStripMenuItem1,
            this.закрытьToolStripMenuItem});
            this.файлToolStripMenuItem.Name = "файлToolStripMenuItem";
            this.файлToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.файлToolStripMenuItem.Text = "Файл";
            // 
            // загрузитьToolStripMenuItem
            // 
            this.загрузитьToolStripMenuItem.Name = "загрузитьToolStripMenuItem";
            this.загрузитьToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.загрузитьToolStripMenuItem.Text = "Загрузить";
            this.загрузитьToolStripMenuItem.Click += new System.EventHandler(this.загрузитьToolStripMenuItem_Click);
            // 
            // сохранитьToolStripMenuItem
            // 
            this.сохранитьToolStripMenuItem.Name = "сохранитьToolStripMenuItem";
            this.сохранитьToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.сохранитьToolStripMenuItem.Text = "Сохранить";
            this.сохранитьToolStripMenuItem.Click += new System.EventHandler(this.сохранитьToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(204, 6);
            // 
            // анализToolStripMenuItem
            // 
            this.анализToolStripMenuItem.Name = "анализToolStripMenuItem";
            this.анализToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.анализToolStripMenuItem.Text = "Анализ";
            this.анализToolStripMenuItem.Click += new System.EventHandler(this.анализToolStripMenuItem_Click);
            // 
            // применитьОбновлениеToolStripMenuItem
            // 
            this.применитьОбновлениеToolStripMenuItem.Name = "применитьОбновлениеToolStripMenuItem";
            this.применитьОбновлениеToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.применитьОбновлениеToolStripMenuItem.Text = "Применить обновление";
            this.применитьОбновлениеToolStripMenuItem.Click += new System.EventHandler(this.применитьОбновлениеToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(204, 6);
            // 
            // закрытьToolStripMenuItem
            // 
            this.закрытьToolStripMenuItem.Name = "закрытьToolStripMenuItem";
            this.закрытьToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.закрытьToolStripMenuItem.Text = "Закрыть";
            this.закрытьToolStripMenuItem.Click += new System.EventHandler(this.закрытьToolStripMenuItem_Click);
            // 
            // UpdateMakerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(891, 572);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.txtDescriptionXML);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "UpdateMakerForm";
            this.Text = "Создание обновлений";
            this.groupBox1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
