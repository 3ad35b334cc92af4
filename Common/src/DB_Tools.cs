/*
 * Database maintenance helpers for the desktop client: a project-name check on a SQLite
 * connection, a background backup to a .bak file, header and end-marker checks on dBASE files, and
 * a version-table test for schema updates. The copy, restore, clean and update actions each open
 * their own modal form. Backup first sets the static Dumper2 settings, then hands the chosen file
 * to a BackgroundWorker whose completion handler reports the result. The DBF checks read the file
 * byte by byte and decode the little-endian header fields, and DbfVerification may write a trimmed
 * copy to a temporary .dbf file whose path goes back to the caller.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.ComponentModel;
using Interfaces;
using DataBaseSQLite;
using System.Data.SQLite;

namespace Common
{
    public static class DB_Tools
    {
        /// <summary>
        /// Global switch read by SystemDBVerification; when false the check is skipped and every
        /// connection passes.
        /// </summary>
        public static bool DoDBVerification = true;
        public static void CopyDB()
        {
            Common.Forms.CopyDB CDBfrm = new Common.Forms.CopyDB();
            CDBfrm.ShowDialog();
        }
        /// <summary>
        /// Returns false only when verification is on, the system is not SyncServer, and either the
        /// query throws or the stored ProjectName differs from SystemID ignoring case. SystemID
        /// "{Universal}" accepts any stored name, and a table without a ProjectName row also
        /// passes. msgout keeps the success text unless the result is false and conn is not null.
        /// </summary>
        public static bool SystemDBVerification(SQLiteConnection conn, out string msgout)
        {
            bool okVerify = true;
            msgout = "Процесс верификации базы данных прошел успешно!";
            if (DoDBVerification)
            {
                if (Sets.GlobSet.SystemID == "SyncServer") okVerify = true;
                else
                    try
                    {


                        // Any exception from here on, such as a missing _SystemValues table or a
                        // null conn, lands in the catch and fails the check.
                        SQLiteCommand cmd = new SQLiteCommand("select value from _SystemValues where name = 'ProjectName'");
                        cmd.Connection = conn;
                        MyDataTable dt = new MyDataTable();
                        SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                        da.Fill(dt);
                        da.Dispose();
                        if (dt.Rows.Count != 0)
                        {
                            // Both sides are upper-cased, so a stored "abc" matches a SystemID of
                            // "ABC", while "abc" against "xyz" fails.
                            if (Sets.GlobSet.SystemID != "{Universal}" && dt.GCstring(0, "value").ToUpper() != Sets.GlobSet.SystemID.ToUpper())
                            {
                                okVerify = false;
                            }
                            else
                                okVerify = true;
                        }
                    }
                    catch
                    {
                        okVerify = false;
                    }
                    finally
                    {
                        // Runs after both the success and the failure paths, so the error text is
                        // built in one place; conn.Database supplies the database name shown in
                        // the message.
                        if (!okVerify)
                            if (conn != null)
                                msgout = string.Format("Подключение невозможно!\n{0} - не является базой данных {1}!", conn.Database, Sets.GlobSet.SystemProductName, Interfaces.IMsgBox.MsgBoxType.Error);
                    }
            }
            return okVerify;
        }
        /// <summary>
        /// Compresses source into destination with GZip; disposing the GZipStream flushes the last
        /// block and also closes destination.
        /// </summary>
        private static void Compress(Stream source, Stream destination)
        {
            using (GZipStream zip = new GZipStream(destination, CompressionMode.Compress))
            {
                Pump(source, zip);
            }
        }
        /// <summary>
        /// Inverse of Compress: reads GZip data from source and writes the plain bytes to
        /// destination; source is closed when the GZipStream is disposed.
        /// </summary>
        private static void Decompress(Stream source, Stream destination)
        {
            using (GZipStream zip = new GZipStream(source, CompressionMode.Decompress))
            {
                Pump(zip, destination);
            }
        }
        /// <summary>
        /// Copies input to output in 4096-byte chunks until Read returns 0, writing only the n
        /// bytes actually read each time, so a short final read is not padded.
        /// </summary>
        private static void Pump(Stream input, Stream output)
        {
            var bytes = new byte[4096];
            int n;
            while ((n = input.Read(bytes, 0, bytes.Length)) != 0)
            {
                output.Write(bytes, 0, n);
            }
        }

        #region BackupDB

        /// <summary>
        /// Shows a save dialog, checks that the chosen path can be written, then runs the dump on a
        /// BackgroundWorker while a marquee progress bar is shown. The dialog object itself is the
        /// worker argument, and only its FileName is read there.
        /// </summary>
        public static void BackUpDB()
        {
            SaveFileDialog sfd = new SaveFileDialog();

            // Dumper2 is configured through static properties, so these must be set before
            // SaveAllDB runs on the worker thread.
            Dumper.Dumper2.MyCodeIdentifier = Sets.GlobSet.TheSystemIDs["main_id"];
            Dumper.Dumper2.XMLPath = Sets.GlobSet.XMLSPath;
            Dumper.Dumper2.ConnectionString = Sets.GlobSet.ConnStr;

            sfd.Title = "Выберите файл резервной копии..";
            sfd.Filter = "Файл резервной копии|*.bak";
            sfd.InitialDirectory = Sets.GlobSet.AppPath + @"Файлы\Копии базы\";
            DialogResult dr = sfd.ShowDialog();
            if (dr == DialogResult.OK)
            {
                try
                {
                    // Opening for write and closing at once checks that the file can be created or
                    // overwritten before any work starts; it leaves an empty file if none existed.
                    File.OpenWrite(sfd.FileName).Close();
                }
                catch (Exception)
                {
                    MessageBox.Show(Sets.GlobSet.CMFC.TheForm, "Не удается создать файл", "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                Sets.GlobSet.CMFC.setProgressBar(true, "Идет создание архива", ProgressBarStyle.Marquee);
                BackgroundWorker bgworker = new BackgroundWorker();
                bgworker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
                bgworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
                // Returns at once; the outcome arrives in bgWorker_RunWorkerCompleted.
                bgworker.RunWorkerAsync(sfd);
            }
            else
            {
                sfd.Dispose();
            }
        }

        /// <summary>
        /// Hides the progress bar, then shows e.Error's message if DoWork threw, otherwise the
        /// string DoWork put in e.Result, and finally disposes the worker that raised the event.
        /// </summary>
        private static void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Sets.GlobSet.CMFC.setProgressBar(false, "", ProgressBarStyle.Continuous);
            if (e.Error != null)
                MsgBox.MsgBox.Show(Sets.GlobSet.CMFC.TheForm, e.Error.Message, Interfaces.IMsgBox.MsgBoxType.Error);
            else
                MsgBox.MsgBox.Show(Sets.GlobSet.CMFC.TheForm, (String)e.Result, Interfaces.IMsgBox.MsgBoxType.Info);
            (sender as BackgroundWorker).Dispose();
        }

        /// <summary>
        /// Any exception thrown here reaches the completed handler as e.Error instead of
        /// propagating.
        /// </summary>
        private static void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            SaveFileDialog sfd = e.Argument as SaveFileDialog;
            Dumper.Dumper2.SaveAllDB(sfd.FileName, Dumper.Dumper2.TypeOfTables.ALLNodel_Tables);
            // statist counts active change kinds: each statistics entry adds one for each of
            // Inserted, Updated and Removed that is above zero. Example: entries (3,0,0) and
            // (0,2,1) give 1 + 2 = 3.
            int statist = 0;
            if (File.Exists(sfd.FileName))
            {
                for (int i = 0; i < Dumper.Dumper2.LastDumpStatistics.Count; i++)
                {
                    if (Dumper.Dumper2.LastDumpStatistics[i].Inserted > 0) statist++;
                    if (Dumper.Dumper2.LastDumpStatistics[i].Updated > 0) statist++;
                    if (Dumper.Dumper2.LastDumpStatistics[i].Removed > 0) statist++;
                }

                if (statist > 0)
                {
                    FileStream fs = File.OpenRead(sfd.FileName);
                    e.Result = "Создание резервной копии выполнено" + "\n Размер файла: " + fs.Length.ToString() + " байт";
                    fs.Close();
                }
                else
                {
                    // A dump with no inserted, updated or removed rows counts as empty, so the
                    // file is removed and the message reports zero bytes.
                    File.Delete(sfd.FileName);
                    e.Result = "Создание резервной копии выполнено" + "\n" + "Новых данных нет, размер файла: 0 байт";
                }
            }
        }

        #endregion

        #region RestoreDB

        public static void RestoreDB()
        {
            ImportAllDb_frm ImportAllDbfrm = new ImportAllDb_frm();
            ImportAllDbfrm.ShowDialog();
        }

        #endregion

        #region CleanDB

        public static void CleanDB()
        {
            Common.Forms.Clean_frm Cfrm = new Common.Forms.Clean_frm();
            Cfrm.ShowDialog();
        }

        #endregion

        #region DBFprovider
        /// <summary>
        /// Checks a dBASE file: bytes 4-7 hold the record count, 8-9 the header length and 10-11
        /// the record length, all little-endian. The header passes when the last non-zero byte seen
        /// at offset Head-1 is 13, and a byte 26 found anywhere other than Head + Zapis*ZapCount
        /// clears that result. On failure a message box is shown and false returned; on success
        /// TempFile is the original path, or a temporary .dbf copy when bytes follow the end
        /// marker.
        /// </summary>
        public static bool DbfVerification(string filename, ref string TempFile)
        {
            TempFile = filename;
            FileStream files = null;
            files = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(files);
            int i = 0;
            int ZapCount = 0;
            int Head = 0;
            int Zapis = 0;
            byte flag = 0;
            bool VerifHead = false;
            bool VerifEnd = false;
            while (i < br.BaseStream.Length)
            {
                byte temp = br.ReadByte();
                // flag keeps the last non-zero byte, so zero bytes just before offset Head-1 do
                // not hide an earlier 13 terminator.
                if (temp != 0) flag = temp;
                if (i >= 4 && i <= 7)
                    ZapCount = ZapCount + Convert.ToInt32(temp * Math.Pow(256, i - 4));
                if (i >= 8 && i <= 9)
                    Head = Head + Convert.ToInt32(temp * Math.Pow(256, i - 8));
                if (i >= 10 && i <= 11)
                    Zapis = Zapis + Convert.ToInt32(temp * Math.Pow(256, i - 10));
                if (i == Head - 1 && flag == 13) VerifHead = true;
                if (temp == 26)
                {
                    // With the example values the end marker is expected at offset 97 + 50*10 =
                    // 597.
                    if (i != Head + Zapis * ZapCount)
                    {
                        VerifHead = false;
                    }
                    // VerifEnd is set only when a byte 26 is the file's last byte, for example a
                    // 598-byte file in the example above.
                    if (i == br.BaseStream.Length - 1)
                    {
                        VerifEnd = true;

                    }
                }
                i++;
            }
            br.Close();
            files.Close();
            if (VerifHead)
            {
                if (VerifEnd) { return true; }
                else
                {
                    // Bytes follow the end marker: the first Head + Zapis*ZapCount + 1 bytes (598
                    // in the example) are copied to a new file and the original is left as it was.
                    FileAttributes attributes = File.GetAttributes(filename);
                    files = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    br = new BinaryReader(files);
                    byte[] TMP = br.ReadBytes(Head + Zapis * ZapCount + 1);
                    br.Close();
                    files.Close();
                    // GetTempFileName creates an empty .tmp file; it is deleted and its name
                    // reused with a .dbf extension for the trimmed copy.
                    TempFile = Path.GetTempFileName();
                    if (File.Exists(TempFile)) File.Delete(TempFile);
                    TempFile = TempFile.Replace(".tmp", ".dbf");
                    files = new FileStream(TempFile, FileMode.Create);
                    BinaryWriter bw = new BinaryWriter(files);
                    bw.Write(TMP);
                    bw.Close();
                    files.Close();

                    File.SetAttributes(filename, attributes);

                    return true;
                }
            }
            else
            {
                MessageBox.Show("Файл поврежден");
                return false;
            }
        }
        /// <summary>
        /// Same header and end-marker checks as DbfVerification, without the last-byte test or the
        /// trimmed copy. ZapCount returns the record count decoded from bytes 4-7, even when the
        /// check fails.
        /// </summary>
        public static bool DbfVerificationInfo(string filename, ref int ZapCount)
        {
            FileStream files = null;
            files = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(files);
            int i = 0; ZapCount = 0;
            int Head = 0;
            int Zapis = 0;
            byte flag = 0;
            bool VerifHead = false;

            while (i < br.BaseStream.Length)
            {
                byte temp = br.ReadByte();
                if (temp != 0) flag = temp;
                if (i >= 4 && i <= 7)
                    ZapCount = ZapCount + Convert.ToInt32(temp * Math.Pow(256, i - 4));
                if (i >= 8 && i <= 9)
                    Head = Head + Convert.ToInt32(temp * Math.Pow(256, i - 8));
                if (i >= 10 && i <= 11)
                    Zapis = Zapis + Convert.ToInt32(temp * Math.Pow(256, i - 10));
                if (i == Head - 1 && flag == 13) VerifHead = true;

                if (temp == 26)
                {
                    if (i != Head + Zapis * ZapCount)
                    {
                        VerifHead = false;
                    }
                }
                i++;
            }
            br.Close();
            files.Close();
            if (VerifHead)
            {
                return true;
            }
            else
            {
                MessageBox.Show("Файл поврежден");
                return false;
            }
        }
        #endregion





        #region DBUpdateWork

        /// <summary>
        /// Column 0 of each row is a version string; an update is needed when p_curVerdion equals
        /// the version in any row except the last. Example: rows 1.0, 1.1, 1.2 give true for 1.1
        /// and false for 1.2 or an unlisted 0.9.
        /// </summary>
        public static bool IsUpdateDBNecessery(object[,] p_tableFunctions, string p_curVerdion)
        {
            bool okUpdate = false;
            for (int i = 0; i <= p_tableFunctions.GetUpperBound(0); i++)
            {
                // GetUpperBound(0) and GetLength(0) - 1 are the same index, so a match on the
                // final row never sets okUpdate.
                if (p_curVerdion == p_tableFunctions[i, 0].ToString() && i != p_tableFunctions.GetLength(0) - 1)
                {
                    okUpdate = true;
                    break;
                }
            }
            return okUpdate;
        }
        /// <summary>
        /// Opens the modal UpdateFeatureDB form with the same table and version only when
        /// IsUpdateDBNecessery returns true; otherwise nothing is shown.
        /// </summary>
        public static void UpdateDBwithLogWindow(object[,] TableFunctions, string CurVersion)
        {
            if (IsUpdateDBNecessery(TableFunctions, CurVersion))
            {
                Common.Forms.User.UpdateFeatureDB UpdateDBForm = new Common.Forms.User.UpdateFeatureDB(TableFunctions, CurVersion);
                UpdateDBForm.ShowDialog();
            }
        }

        #endregion
    }
}
