/*
 * Writes a gzip-compressed binary dump of repository tables and keeps the table catalogue and
 * trigger state that the dump relies on. InitDumps usually runs on the background worker started
 * by InitDumpAsync. It reconciles the _MessageType catalogue with the database's user tables,
 * orders the table names, builds SortedTableNames, drops triggers matched by type or name prefix
 * and then sets _IsReady. SaveAllDB relies on that list: it writes a header, snapshots each table
 * whose type fits the requested mask, and ends with an EOF operation byte. Header fields and the
 * end marker go out through WriteObject and come back through ReadObject, a big-endian,
 * length-prefixed format with dates as seconds from a fixed epoch, so a change on one side must be
 * mirrored on the other. State lives in static fields shared by the whole process, and a small
 * tab-header style class shares the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using Sets;
using Interfaces;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Data.SQLite;
using System.Data;

namespace DataBaseSQLite
{
    public partial class Dumper
    {
        /// <summary>
        /// Протокол работы функции Import
        /// </summary>
        public class DumpStatisticElement
        {
            /// <summary>
            /// Name of the table these counters describe; the one-argument constructor sets it,
            /// while the parameterless one leaves it null.
            /// </summary>
            public string TableName;
            /// <summary>
            /// Вставлено записей
            /// </summary>
            public int Inserted;
            /// <summary>
            /// Обновлено записей
            /// </summary>
            public int Updated;
            /// <summary>
            /// Удалено записей
            /// </summary>
            public int Removed;
            /// <summary>
            /// Ошибок на вставку записей
            /// </summary>
            public int InsertErrors;
            /// <summary>
            /// Текст ошибки вставки записи в последнем случае
            /// </summary>
            public string ErrorsText;
            public DumpStatisticElement() { }
            public DumpStatisticElement(string sTableName)
            {
                TableName = sTableName;
            }

        }
        /// <summary>
        /// Статистика по дампу
        /// </summary>
        public static Collection<DumpStatisticElement> LastDumpStatistics = new Collection<DumpStatisticElement>();
        /// <summary>
        /// Доп. объект для блокировки обращений "одновременно" в класс Dumper
        /// </summary>
        static object LockObject = new object();
        /// <summary>
        /// Имя объекта для SqlServer, предназначенного для контроля доступа к SqlServer на одной машине
        /// </summary>
        public static string lockSqlServer = "OneAccessToSqlServerObject";
        /// <summary>
        /// Набор описателей таблиц отсортированных по иерархичности
        /// </summary>
        public static Collection<TableDescriptor> SortedTableNames = null;
        /// <summary>
        /// Набор описателей таблиц отсортированных по иерархичности внутренний
        /// </summary>
        static string[] _SortedTableNames = null;
        /// <summary>
        /// Функция обратного вызова; обычно - для увеличения Progress - Bar
        /// </summary>
        /// <param name="obj"></param>
        public delegate void DBOperationCallBack(object obj);
        /// <summary>
        /// Делегат для хендлера, получающего управление при вставке данных
        /// TableName - Наиме таблицы импортирования
        /// CommandText - Запрос на вставку данных в таблицу
        /// Hash - "Хэш - Таблице" вставляемых данных
        /// TagObject - Доп. параметр
        /// </summary>
        public delegate bool DataAfterImportItem(string TableName, string CommandText, Hashtable Hash, object TagObject);

        public delegate bool DataBeforeImport(DataBeforeImportArguments Args);
        /// <summary>
        /// Событие - вызывается после вставки записи при данных
        /// </summary>
        public static event DataAfterImportItem AfterItemInserted;

        public static event SimpleTemplateDouble<MyDataTable, Stream> GotDataForExporting;
        /// <summary>
        /// Строка подключения к репозиторию
        /// </summary>
        public static string ConnectionString = null;
        /// <summary>
        /// Идентификатор юр. лица, записываемый в заголовок дампа
        /// </summary>
        public static string MyCodeIdentifier = null;
        public static string XMLPath = null;
        /// <summary>
        /// Последний прочитанный заголовок дампа
        /// </summary>
        static DumpHeader LastHeader;
        /// <summary>
        /// Backing field for InvokeForm. It is the owner of the message boxes that WriteObject and
        /// ReadObject show for unknown types, and the form that InitDumps marshals the initialised
        /// event onto.
        /// </summary>
        static Form _InvokeForm = null;
        public static Form InvokeForm
        {
            get { return _InvokeForm; }
            set
            {
                _InvokeForm = value;
                // Every assignment subscribes the close handler again, so closing the form asks a
                // running initialisation worker to cancel. The value must be non-null because the
                // subscription dereferences it.
                _InvokeForm.FormClosed += new FormClosedEventHandler(_InvokeForm_FormClosed);
            }
        }
        /// <summary>
        /// Событие - вызывается при инициализизации дампера
        /// </summary>
        public static event SimpleDelegate DumperInitizlized;
        /// <summary>
        /// Событие - вызывается при старте инициализизации дампера
        /// </summary>
        public static event SimpleDelegate DumperStartInitalize;
        public delegate void SnappedTableDelegate(Stream stream, string TableName, string Where);
        public static event SnappedTableDelegate SnappedTable;
        /// <summary>
        /// Becomes true only at the end of an InitDumps run that found at least one described
        /// table. InitDumps clears it first and again on any exception.
        /// </summary>
        public static bool _IsReady = false;
        static bool _IsBroken = false;
        /// <summary>
        /// InitDumpAsync sets this flag to true each time it gets past the busy check; the property
        /// only reads and writes the backing field.
        /// </summary>
        public static bool IsBroken
        {
            get { return _IsBroken; }
            set { _IsBroken = value; }
        }

        //////////////////////////////////////////////////
        /// <summary>
        /// Запуск инициализации дампера. Рекомендовано к выполнению в бекграунд-потоке
        /// </summary>
        public static void InitDumps(Form MainFormInt)
        {
            // Cleared up front so callers polling _IsReady see false while the catalogue and the
            // table list are being rebuilt.
            _IsReady = false;
            InvokeForm = MainFormInt;
            try
            {
                // CheckDescribedTables fills SortedTableNames, and the count check below depends
                // on it having run.
                CheckDescribedTables();
                if (SortedTableNames.Count > 0)
                {
                    // Triggers are dropped only when there is at least one table to dump.
                    CheckTriggers();
                    if (DumperInitizlized != null && !InvokeForm.IsDisposed)
                    {

                        // This method normally runs on the worker thread. BeginInvoke queues the
                        // event on the form's UI thread and returns at once, and it is skipped
                        // once the form is disposed.
                        InvokeForm.BeginInvoke(DumperInitizlized);

                    }
                    _IsReady = true;
                }
                else
                {
                    _IsReady = false;
                }
            }
            catch (Exception)
            {
                // Any failure in the catalogue, sorting or trigger steps is swallowed and shows up
                // only as _IsReady staying false.
                _IsReady = false;
            }
        }
        /// <summary>
        /// Created lazily by InitDumpAsync and reused for every later run.
        /// </summary>
        static BackgroundWorker bgWorkerInitDumper = null;
        /// <summary>
        /// Запуск инициализации дампера в бекграунд-потоке
        /// </summary>
        public static void InitDumpAsync(Form MainFormInt)
        {
            // The lock serialises concurrent callers, so only one of them can create or start the
            // worker at a time.
            lock (LockObject)
            {
                // A run already in progress wins, and the call returns without restarting it.
                if (bgWorkerInitDumper != null && bgWorkerInitDumper.IsBusy)
                    return;

                try
                {
                    IsBroken = true;
                }
                catch { }

                // Handlers are attached only when the worker is first created, so repeated calls
                // do not stack subscriptions.
                if (bgWorkerInitDumper == null)
                {
                    bgWorkerInitDumper = new BackgroundWorker();
                    bgWorkerInitDumper.DoWork += new DoWorkEventHandler(bgWorkerInitDumper_DoWork);
                    bgWorkerInitDumper.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorkerInitDumper_RunWorkerCompleted);
                    bgWorkerInitDumper.WorkerSupportsCancellation = true;
                }
                // The connection string is copied from VDB before the worker starts, so the
                // background run sees the value current at this call.
                ConnectionString = VDB.ConnectionString;
                if (bgWorkerInitDumper.IsBusy)
                {
                    bgWorkerInitDumper.CancelAsync();
                    return;
                }
                if (DumperStartInitalize != null)
                {
                    // The start event fires synchronously on the calling thread, before the worker
                    // begins.
                    DumperStartInitalize();
                }
                // The form travels as the worker argument and reaches InitDumps through DoWork.
                bgWorkerInitDumper.RunWorkerAsync(MainFormInt);
            }
        }

        private static void bgWorkerInitDumper_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A run that ended as cancelled is restarted at once and raises the start event again.
            // The restart passes no worker argument.
            if (e.Cancelled)
            {
                if (DumperStartInitalize != null)
                    DumperStartInitalize();
                bgWorkerInitDumper.RunWorkerAsync();
            }
        }

        private static void bgWorkerInitDumper_DoWork(object sender, DoWorkEventArgs e)
        {
            // The as cast yields null when the argument is not a Form.
            InitDumps(e.Argument as Form);
        }

        private static void _InvokeForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the registered form only requests cancellation of a busy worker; it does not
            // wait for the worker to stop.
            if (bgWorkerInitDumper.IsBusy)
                bgWorkerInitDumper.CancelAsync();
        }

        static Collection<TableDescriptor> GetTablesDescriptors()
        {
            // The loop works on the array reference taken at entry, even if another initialisation
            // replaces the static field meanwhile.
            string[] _SortedTableNames = Dumper._SortedTableNames;
            Collection<TableDescriptor> list = new Collection<TableDescriptor>();
            // Descriptors keep the dependency order of the sorted names, which is the order
            // SaveAllDB writes tables in.
            foreach (string script in _SortedTableNames)
            {
                TableDescriptor descript = new TableDescriptor();
                descript.TableName = script;
                descript.TableType = GetTableType(script);
                descript.Caption = GetExPropery(script, "Caption");
                descript.DumpType = GetTableDumpType(script);
                descript.TableSize = GetTableSize(script);
                list.Add(descript);
            }
            return list;
        }
        public delegate Stream InputStreamRestarterDelegate(Stream oldStream);

        /// <summary>
        /// Снапшоит только саму таблицу без схемы
        /// </summary>
        /// <param name="gzip"></param>
        /// <param name="tablename"></param>
        public static void SnapTable(Stream gzip, string tablename) 
        {
            // Same as the three-argument overload with withSchema false.
            SnapTable(gzip, tablename, false);
        }

        /// <summary>
        /// Снапшоит таблицу tablename в файл .dump
        /// </summary>
        /// <param name="tablename">таблица 1 или пустая строка</param>
        public static void SnapTable(Stream gzip, string tablename, bool withSchema)
        {
            // Reads every row of the table, names the result after it, and hands it to the
            // MyDataTable overload, which does the writing.
            MyDataTable dt = VDB.SQLExec("select * from " + tablename);
            dt.TableName = tablename;
            SnapTable(gzip, dt, withSchema);
        }

        /// <summary>
        /// Снапит в выходной файл все(!!!) таблицы репозитрия
        /// </summary>
        /// <param name="sFileOut">имя файла</param>
        public static void SaveAllDB(string sFileOut, TypeOfTables tables)
        {
            // Statistics from a previous dump are discarded before this one starts.
            LastDumpStatistics.Clear();

            // File.OpenWrite does not truncate an existing file, so deleting first keeps no tail
            // of an older, longer dump. File.Delete does nothing when the file is absent.
            File.Delete(sFileOut);
            Stream sFileOut2 = File.OpenWrite(sFileOut);
            // Everything from here on, header included, is gzip-compressed. Closing the gzip
            // stream at the end also closes the file stream beneath it.
            Stream zippedStream = new System.IO.Compression.GZipStream(sFileOut2, System.IO.Compression.CompressionMode.Compress);

            DumpHeader header = default(DumpHeader);
            header.byteTableType = 0x70;
            // dFrom is the same epoch GetDate2Bytes counts from, so it encodes as zero seconds.
            // dTo is the current time, which WriteHeader widens to the last second of today.
            header.dFrom = new DateTime(2000, 1, 1);
            header.dTo = DateTime.Now;
            // WriteObject calls GetType on its argument and cannot take null, so a fixed dash
            // string is written when MyCodeIdentifier is null.
            header.Prinad = MyCodeIdentifier == null ? "------" : MyCodeIdentifier;
            WriteHeader(zippedStream, header);
            // SortedTableNames must already be built by InitDumps. A table is written when all of
            // its type bits are in the mask. With tables = Global|Data (0x50), a Data table gives
            // 0x40 & 0x50 = 0x40 and is written; a Local table gives 0x20 & 0x50 = 0 and is
            // skipped.
            foreach (TableDescriptor tname in SortedTableNames)
                if ((tname.TableType & tables) == tname.TableType)
                    SnapTable(zippedStream, tname.TableName, true);

            // The EOF operation code is written as a single byte and marks the end of the table
            // sections.
            WriteObject(zippedStream, (byte)DumpOperations.EOF, true);
            zippedStream.Close();
        }

        /// <summary>
        /// Читает заголовок дампа из потока
        /// </summary>
        /// <param name="gzip">Входной поток</param>
        /// <returns>Заголовок; пустой, если сигнатура не совпала</returns>
        private static DumpHeader ReadHeader(Stream gzip)
        {
            DumpHeader header = default(DumpHeader);
            // The signature must match the first string WriteHeader writes. Otherwise the default
            // header comes back with null strings, a zero type byte and DateTime.MinValue dates,
            // and the stream stays just after the bytes read as the signature.
            if (ReadObject(gzip, DumperDataType.String).ToString() == "UZDMP")
            {
                // Fields are read in exactly the order WriteHeader writes them; TablesType is not
                // part of the stored header.
                header.DBVersion = (string)ReadObject(gzip, DumperDataType.String);
                header.byteTableType = (byte)ReadObject(gzip, DumperDataType.Byte);
                header.Prinad = (string)ReadObject(gzip, DumperDataType.String);
                header.dFrom = GetDateFromBytes((int)ReadObject(gzip, DumperDataType.Int32));
                header.dTo = GetDateFromBytes((int)ReadObject(gzip, DumperDataType.Int32));
            }
            return header;
        }

        /// <summary>
        /// Пишет заголовок дампа в поток; даты округляются до начала и конца суток
        /// </summary>
        /// <param name="gzip">Выходной поток</param>
        /// <param name="header">Заголовок</param>
        private static void WriteHeader(Stream gzip, DumpHeader header)
        {
            // The DBVersion slot is always written as an empty string, whatever header.DBVersion
            // holds.
            WriteObject(gzip, "UZDMP", true);
            WriteObject(gzip, "", true);
            WriteObject(gzip, header.byteTableType, true);
            WriteObject(gzip, header.Prinad, true);
            DateTime from = header.dFrom;
            // Subtracting the hour, minute, second and millisecond parts gives midnight of dFrom's
            // day. Any sub-millisecond ticks remain, but GetDate2Bytes truncates to whole seconds
            // anyway.
            DateTime dayStart = from.AddHours(-from.Hour).AddMinutes(-from.Minute).AddSeconds(-from.Second).AddMilliseconds(-from.Millisecond);
            WriteObject(gzip, GetDate2Bytes(dayStart), true);
            DateTime to = header.dTo;
            // Stripping the time, taking off one more second and adding a day gives 23:59:59 of
            // the same day. For example, a dTo of 14:30:15.250 becomes 23:59:59 of the previous
            // day, and then 23:59:59 of its own day.
            DateTime dayEnd = to.AddHours(-to.Hour).AddMinutes(-to.Minute).AddSeconds(-to.Second - 1).AddMilliseconds(-to.Millisecond).AddDays(1);
            WriteObject(gzip, GetDate2Bytes(dayEnd), true);
        }

        #region Работа с объектами
        /// <summary>
        /// Запись объекта в файл Stream, считется, что этот объект поддерживает Serializable-механизм
        /// </summary>
        /// <param name="obj">Пишемый объект</param>
        /// <returns>Возвращает число байт записанных в поток</returns>
        public static int WriteObject(Stream streamout, object obj, bool ReallyWrite)
        {

            // Dispatch is on the runtime type name, so obj's actual type fixes the layout, and a
            // null obj throws here. With ReallyWrite false nothing is written and only the byte
            // count is returned, which lets a caller size an entry first.
            string ObjectType = obj.GetType().Name;
            switch (ObjectType)
            {
                case "Int8":
                case "Byte":
                    if (ReallyWrite)
                        streamout.WriteByte(Convert.ToByte(obj));
                    return 1;
                case "UInt16":
                    UInt16 i2u = (UInt16)obj;
                    if (ReallyWrite)
                    {
                        // Multi-byte integers are written big-endian, most significant byte first.
                        byte[] twobytes = new byte[2] { (byte)(i2u >> 8), (byte)(i2u & 0xFF) };
                        streamout.Write(twobytes, 0, 2);
                    }
                    return 2;
                case "Int16":
                    Int16 i2 = (Int16)obj;
                    if (ReallyWrite)
                    {
                        byte[] twobytes = new byte[2] { (byte)(i2 >> 8), (byte)(i2 & 0xFF) };
                        streamout.Write(twobytes, 0, 2);
                    }
                    return 2;
                case "UInt32":
                    UInt32 i4u = (UInt32)obj;
                    if (ReallyWrite)
                    {
                        streamout.WriteByte((byte)(i4u >> 24));
                        streamout.WriteByte((byte)(i4u >> 16));
                        streamout.WriteByte((byte)(i4u >> 8));
                        streamout.WriteByte((byte)(i4u));
                    }
                    return 4;
                case "Int32":
                    Int32 i4 = (Int32)obj;
                    if (ReallyWrite)
                    {
                        // For example, 0x01020304 is written as the bytes 01 02 03 04, and the
                        // Int32 case of ReadObject reassembles them in the same order.
                        byte[] twobytes = new byte[4] {(byte)((i4 & 0xFF000000)>>24), 
                                                       (byte)((i4 & 0x00FF0000)>>16), 
                                                       (byte)((i4 & 0x0000FF00)>> 8), 
                                                       (byte)((i4 & 0x000000FF))};
                        streamout.Write(twobytes, 0, 4);
                    }
                    return 4;
                case "Int64":
                    Int64 i64 = (Int64)obj;
                    if (ReallyWrite)
                    {
                        streamout.WriteByte((byte)(i64 >> 56));
                        streamout.WriteByte((byte)(i64 >> 48));
                        streamout.WriteByte((byte)(i64 >> 40));
                        streamout.WriteByte((byte)(i64 >> 32));
                        streamout.WriteByte((byte)(i64 >> 24));
                        streamout.WriteByte((byte)(i64 >> 16));
                        streamout.WriteByte((byte)(i64 >> 8));
                        streamout.WriteByte((byte)(i64));
                    }
                    return 8;
                case "DateTime":
                    // Dates are stored as an Int32 of seconds from the epoch, so any precision
                    // below one second is lost.
                    int twobytes1 = GetDate2Bytes((DateTime)obj);
                    return WriteObject(streamout, twobytes1, ReallyWrite);
                case "String":
                    // Strings are encoded with Encoding.Default and stored as a length-prefixed
                    // byte array. The reader decodes with Encoding.Default too, so both sides must
                    // share the same default encoding.
                    return WriteObject(streamout, Encoding.Default.GetBytes((string)obj), ReallyWrite);
                case "Byte[]":
                    {
                        // The length goes first as a 4-byte big-endian Int32, which is why the
                        // size returned is 4 plus the array length.
                        WriteObject(streamout, ((byte[])obj).Length, ReallyWrite);
                        for (Int32 i = 0; ReallyWrite && i < ((byte[])obj).Length; i++)
                        {
                            streamout.WriteByte(((byte[])obj)[i]);
                        }
                        return 4 + ((byte[])obj).Length;
                    }
                case "Decimal":
                    decimal TempDec = (decimal)obj;
                    // Decimals are stored as text. Trailing zeros are trimmed only when the text
                    // contains a comma, so "12,500" becomes "12,5", and "12,000" becomes "12," and
                    // then "12". Text using a point is written unchanged.
                    string ret = TempDec.ToString();
                    while (ret.EndsWith("0") && ret.IndexOf(',') > -1)
                        ret = ret.Substring(0, ret.Length - 1);
                    if (ret.EndsWith(","))
                        ret = ret.Substring(0, ret.Length - 1);
                    return WriteObject(streamout, ret, ReallyWrite);
                case "Boolean":
                    if (ReallyWrite)
                        streamout.WriteByte((bool)obj ? Convert.ToByte(1) : Convert.ToByte(0));
                    return 1;
                case "Double":
                    double TempDbl = (double)obj;
                    // Doubles are also written as their ToString text and parsed back by the
                    // Double case of ReadObject.
                    return WriteObject(streamout, TempDbl.ToString(), ReallyWrite);
                case "BitArray":
                    {
                        // A BitArray is written as its Int32 count, followed by the bits packed
                        // eight to a byte, most significant bit first. A partial last byte is
                        // shifted left so its bits sit at the top. For 10 bits, the first byte
                        // holds bits 0 to 7, and the second holds bits 8 and 9 after a shift of 6,
                        // for 4 + 2 = 6 bytes in all.
                        byte b = 0;
                        BitArray ba = (BitArray)obj;
                        int z = 0;
                        z += WriteObject(streamout, ba.Count, ReallyWrite);
                        if (ba.Count > 0)
                        {
                            for (int i = 0; i < ba.Count; i++)
                            {
                                b <<= 1;
                                b |= (byte)(ba[i] ? 1 : 0);
                                if ((i + 1) % 8 == 0)
                                {
                                    z += WriteObject(streamout, b, ReallyWrite);
                                    b = 0;
                                }
                            }
                            if ((ba.Count % 8) != 0)
                            {
                                b <<= (8 - (ba.Count % 8));
                                z += WriteObject(streamout, b, ReallyWrite);
                                b = 0;
                            }
                        }
                        // z adds up the sizes the nested calls report, so the total is also right
                        // when ReallyWrite is false.
                        return z;
                    }
                default:
                    // An unsupported type is not written: a message box is shown over InvokeForm
                    // and 0 is returned, and the caller's stream continues without that value.
                    MessageBox.Show(InvokeForm, "Запись неизвестного типа в файл!!\n" + obj.GetType().Name);
                    return 0;
            }
        }
        /// <summary>
        /// Прочитать объект определенного типа (ObjectType) из файла-Stream. 
        /// Возвращает null - входной поток исчерпан
        /// </summary>
        /// <param name="streamin">Входной поток</param>
        /// <param name="ObjectType">Тип объекта</param>
        /// <param name="bytesread">Кол-во прочитанных символов из потока</param>
        /// <returns>Полученный объект</returns>
        public static object ReadObject(Stream streamin, DumperDataType ObjectType, out int bytesread)
        {
            // Each case reads the layout the matching WriteObject case produces. bytesread reports
            // how many bytes were consumed, so callers can keep track of their position.
            switch (ObjectType)
            {
                case DumperDataType.Byte:
                    bytesread = 1;
                    return Convert.ToByte(streamin.ReadByte());
                case DumperDataType.Int16:
                    bytesread = 2;
                    // The two bytes are combined high byte first. The unchecked cast turns sums
                    // above 0x7FFF back into negatives, matching how a negative Int16 was split on
                    // write.
                    return unchecked((Int16)((streamin.ReadByte() * 0x100) +
                     (streamin.ReadByte())));
                case DumperDataType.Int32:
                    {
                        bytesread = 4;
                        byte[] bint = new byte[4];
                        // ReadAvailableBytes may return fewer than 4 bytes at the end of the
                        // stream. Copying into a zeroed array then leaves the missing low-order
                        // bytes as zero instead of throwing, while bytesread still reports 4.
                        ReadAvailableBytes(streamin, 4).CopyTo(bint, 0);
                        // A first byte of 0x80 or more shifts into the sign bit, so negative
                        // values written by WriteObject come back negative.
                        return Convert.ToInt32((bint[0] << 24) +
                            (bint[1] << 16) +
                            (bint[2] << 8) +
                            (bint[3]));
                    }
                case DumperDataType.Int64:
                    {
                        bytesread = 8;
                        byte[] bint = new byte[8];
                        ReadAvailableBytes(streamin, 8).CopyTo(bint, 0);
                        // Each byte is widened to Int64 before shifting. A 32-bit shift count is
                        // taken modulo 32, so shifts of 32 or more would otherwise wrap.
                        return Convert.ToInt64(((Int64)bint[0] << 56) +
                            ((Int64)bint[1] << 48) +
                            ((Int64)bint[2] << 40) +
                            ((Int64)bint[3] << 32) +
                            ((Int64)bint[4] << 24) +
                            ((Int64)bint[5] << 16) +
                            ((Int64)bint[6] << 8) +
                            (bint[7]));
                    }
                case DumperDataType.DateTime:
                    {
                        bytesread = 4;
                        // The inner read overwrites bytesread with the 4 bytes of the Int32 it
                        // consumes.
                        return GetDateFromBytes((int)ReadObject(streamin, DumperDataType.Int32, out bytesread));
                    }
                case DumperDataType.String:
                    {
                        bytesread = 0;
                        // bytesread ends up as the 4-byte length prefix plus the bytes actually
                        // read.
                        byte[] encodedByteArr = (byte[])ReadObject(streamin, DumperDataType.ByteArray, out bytesread);
                        return Encoding.Default.GetString(encodedByteArr);
                    }
                case DumperDataType.ByteArray:
                    {
                        Int32 Length = (Int32)ReadObject(streamin, DumperDataType.Int32, out bytesread);
                        // A negative prefix is rejected as invalid data before anything is read. A
                        // prefix longer than what remains yields a shorter array instead of an
                        // error.
                        if (Length < 0)
                            throw new InvalidDataException("Отрицательная длина массива в дампе: " + Length);
                        byte[] res = ReadAvailableBytes(streamin, Length);
                        bytesread += res.Length;
                        return res;
                    }
                case DumperDataType.Decimal:
                    {
                        string TempString = (string)ReadObject(streamin, DumperDataType.String, out bytesread);
                        decimal res;
                        if (
                            decimal.TryParse(TempString.Replace(',', Sets.GlobSet.SystemNumberSeparator).
                                        Replace('.', GlobSet.SystemNumberSeparator),
                            out res
                            )
                           )
                            return res;
                        return null;
                    }
                case DumperDataType.Boolean:
                    {
                        bytesread = 1;
                        // Only the byte value 1 reads as true; every other value, including the -1
                        // that ReadByte returns at end of stream, reads as false.
                        return streamin.ReadByte() == 1;
                    }
                case DumperDataType.Double:
                    {
                        string TempString = (string)ReadObject(streamin, DumperDataType.String, out bytesread);
                        double res = 0;
                        if (
                            double.TryParse(TempString.
                                            Replace(',', Sets.GlobSet.SystemNumberSeparator).
                                            Replace('.', GlobSet.SystemNumberSeparator),
                            out res
                            )
                           )
                            return res;
                        return null;
                    }

                case DumperDataType.BitArray:
                    {
                        Int32 length0 = 0;
                        Int32 ba_Count = (Int32)ReadObject(streamin, DumperDataType.Int32, out length0);
                        if (ba_Count < 0)
                            throw new InvalidDataException("Отрицательная длина набора битов в дампе: " + ba_Count);
                        // The byte count rounds up, so 10 bits need 10 / 8 + 1 = 2 bytes.
                        int byteCount = ba_Count / 8 + (ba_Count % 8 > 0 ? 1 : 0);
                        byte[] bits = ReadAvailableBytes(streamin, byteCount);
                        length0 += bits.Length;
                        // A truncated bit block returns null, and bytesread still counts the bytes
                        // that were consumed.
                        if (bits.Length < byteCount)
                        {
                            bytesread = length0;
                            return null;
                        }
                        BitArray ba = new BitArray(ba_Count);
                        // Bits are unpacked most significant bit first, mirroring WriteObject. The
                        // break checks stop at ba.Count, so the padding bits of the last byte are
                        // ignored.
                        for (int i = 0; i < byteCount; i++)
                        {
                            byte dss = bits[i];
                            if (i * 8 >= ba.Count) break;
                            ba.Set(i * 8, ((dss & 0x80) > 0) ? true : false);
                            if (i * 8 + 1 >= ba.Count) break;
                            ba.Set(i * 8 + 1, ((dss & 0x40) > 0) ? true : false);
                            if (i * 8 + 2 >= ba.Count) break;
                            ba.Set(i * 8 + 2, ((dss & 0x20) > 0) ? true : false);
                            if (i * 8 + 3 >= ba.Count) break;
                            ba.Set(i * 8 + 3, ((dss & 0x10) > 0) ? true : false);
                            if (i * 8 + 4 >= ba.Count) break;
                            ba.Set(i * 8 + 4, ((dss & 0x8) > 0) ? true : false);
                            if (i * 8 + 5 >= ba.Count) break;
                            ba.Set(i * 8 + 5, ((dss & 0x4) > 0) ? true : false);
                            if (i * 8 + 6 >= ba.Count) break;
                            ba.Set(i * 8 + 6, ((dss & 0x2) > 0) ? true : false);
                            if (i * 8 + 7 >= ba.Count) break;
                            ba.Set(i * 8 + 7, ((dss & 0x1) > 0) ? true : false);
                        }
                        bytesread = length0;
                        return ba;
                    }
                default:
                    {
                        // An unknown type shows a message box over InvokeForm and yields null with
                        // zero bytes read.
                        MessageBox.Show(InvokeForm, "Чтение неизвестного типа из файла!!");
                        bytesread = 0;
                        return null;
                    }
            }
        }
        public static object ReadObject(Stream streamin, DumperDataType ObjectType)
        {
            // Overload for callers that do not need the consumed byte count.
            int Dummy;
            return ReadObject(streamin, ObjectType, out Dummy);
        }
        /// <summary>
        /// Читает до count байт из потока порциями; при исчерпании потока или ошибке возвращает прочитанное
        /// </summary>
        private static byte[] ReadAvailableBytes(Stream streamin, int count)
        {
            // The chunk is capped at 81920 bytes, so a large length prefix does not allocate its
            // full size up front, and the MemoryStream grows only as data arrives. A count of 0
            // gives an empty array.
            byte[] chunk = new byte[Math.Min(count, 81920)];
            using (MemoryStream buffer = new MemoryStream())
            {
                int remaining = count;
                // Read errors are swallowed, so the caller receives whatever bytes arrived before
                // the failure.
                try
                {
                    while (remaining > 0)
                    {
                        int n = streamin.Read(chunk, 0, Math.Min(remaining, chunk.Length));
                        // A Read that returns 0 means end of stream; the loop stops and the
                        // shorter result is returned.
                        if (n <= 0) break;
                        buffer.Write(chunk, 0, n);
                        remaining -= n;
                    }
                }
                catch { }
                return buffer.ToArray();
            }
        }
        /// <summary>
        /// Прочитать объект определенного типа (StringType) из файла-Stream
        /// </summary>
        /// <param name="streamin">Входной поток </param>
        /// <param name="StringType">Тип объекта (в виде string)</param>
        public static object ReadObject(Stream streamin, string StringType)
        {
            DumperDataType ObjectType = DumperDataType.BitArray;
            // "Byte[]" is mapped by hand because it is not a valid enum member name. Any other
            // name must match a DumperDataType member, and Enum.Parse runs outside the try, so it
            // throws for an unknown name.
            if (StringType == "Byte[]")
                ObjectType = DumperDataType.ByteArray;
            else
                ObjectType = (DumperDataType)Enum.Parse(typeof(DumperDataType), StringType);
            int i = 0;
            object obj = null;
            try
            {
                // Any exception during the read, such as InvalidDataException for a negative
                // length, is swallowed and null is returned.
                obj = ReadObject(streamin, ObjectType, out i);
            }
            catch { }
            return obj;
        }
        #endregion

        #region Работа с датой-временем
        /// <summary>
        /// Преобразует дату в 4-х байтовое значение (для Stream)
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns>Результат</returns>
        public static int GetDate2Bytes(DateTime date)
        {
            // Gives whole seconds since the epoch, truncated toward zero, so one day after it
            // gives 86400. Earlier dates give negative values, and an int covers only about 68
            // years on either side of the epoch.
            return (int)((date.Ticks - new DateTime(2000, 1, 1).Ticks) / 10000000);
        }
        /// <summary>
        /// Распаковывает 4-х байтовую дату в формат DateTime (из Stream)
        /// </summary>
        /// <param name="twobytes">Входные 4 байта</param>
        private static DateTime GetDateFromBytes(int twobytes)
        {
            // Inverse of GetDate2Bytes: 86400 gives midnight one day after the epoch. The tick
            // value fits in the low bits, so FromBinary treats it as plain ticks with
            // DateTimeKind.Unspecified.
            return DateTime.FromBinary((Int64)twobytes * 10000000 + new DateTime(2000, 1, 1).Ticks);
        }
        #endregion

        private static string[] GetForeignTables(string tablename)
        {
            return null;
        }

        /// <summary>
        /// Возвращает массив названий таблиц, упорядоченный по зависимостям
        /// </summary>
        /// <param name="tablenames"></param>
        private static string[] SortTableNames(string[] tablenames)
        {
            // Orders the names so that each table returned by GetForeignTables for a table comes
            // before that table. Dependency levels are gathered breadth-first into hist and then
            // appended from the deepest level up, skipping names already placed. If A depends on B
            // and B on C, hist is [A], [B], [C] and the result is C, B, A.
            ArrayList rets = new ArrayList();
            for (int i = 0; i < tablenames.Length; i++)
            {
                string table = tablenames[i];
                // Placed entries are blanked in the caller's array, so the input is modified, and
                // later iterations skip those entries.
                if (table == "") continue;
                string[] ifts = GetForeignTables(table);
                if (ifts == null || ifts.Length == 0)
                {
                    rets.Add(table);
                    tablenames[i] = "";
                    continue;//переходим к следующей таблице
                }
                ArrayList hist = new ArrayList();//Ведение истории - россыпи таблиц по уровням в глубину
                ArrayList curr = new ArrayList();
                ArrayList next = new ArrayList();
                curr.Add(table);
                hist.Add(curr);
                next.AddRange(ifts);
                // The number of levels is capped at the number of input names, which ends the loop
                // when dependencies form a cycle.
                while (next.Count > 0 && hist.Count < tablenames.Length)
                {
                    hist.Add(next);
                    curr = next;
                    next = new ArrayList();
                    foreach (object curtbl in curr)
                    {
                        ifts = GetForeignTables(curtbl.ToString());
                        foreach (string ifttbl in ifts)
                        {
                            // A table is not queued when it refers to itself, is already placed,
                            // or is already in the next level.
                            if (ifttbl != curtbl.ToString() && !rets.Contains(ifttbl)&& !next.Contains(ifttbl))
                                next.Add(ifttbl);
                        }
                    }
                }

                // Walking hist backwards places the deepest dependencies first, and each placed
                // name is also blanked in the input array when it is found there.
                for (int ei = hist.Count - 1; ei >= 0; ei--)
                {
                    curr = hist[ei] as ArrayList;
                    foreach (object ct in curr)
                        if (!rets.Contains(ct))
                        {
                            rets.Add(ct);
                            int ti = Array.IndexOf(tablenames, ct.ToString());
                            if (ti >= 0)
                                tablenames[ti] = "";
                        }
                }
                hist.Clear();
            }
            return (string[])rets.ToArray(typeof(string));
        }
        public static string[] GetAllTableNames()
        {
            return null;
        }

        static bool m_Termination = false;
        static Collection<object[]> TreeWorkedTables = new Collection<object[]>();

        /// <summary>
        /// Операции, записываемые в поток дампа
        /// </summary>
        public enum DumpOperations : int
        {
            /// <summary>
            /// These values are written into the dump as operation codes; SaveAllDB writes EOF as
            /// the single byte 5, so renumbering changes the file layout.
            /// </summary>
            TableChangeExplicit = 0,
            InsertData = 1,
            UpdateData = 2,
            RemoveData = 3,
            TableChangeImplicit = 4,
            EOF = 5,
            TableSchema = 6
        }
        /// <summary>
        /// Описывает назначение снепшота - из или других репозиториев
        /// </summary>
        public enum DumpType : int
        {
            None = 0,
            Default = 1,
            Changing = 2,
            Full = 3
        }
        /// <summary>
        /// Заголовок ДАМП - файла
        /// </summary>
        public struct DumpHeader
        {
            /// <summary>
            /// Название юр. лица на базе которого был создан дамп
            /// </summary>
            public string Prinad;
            /// <summary>
            /// Версия базы
            /// </summary>
            public string DBVersion;
            /// <summary>
            /// Дата с которой в дамп попадают изменения
            /// </summary>
            public DateTime dFrom;
            /// <summary>
            /// Дата по которую в дамп попадают изменения
            /// </summary>
            public DateTime dTo;
            /// <summary>
            /// Stored as a single byte in the header. TablesType below is neither written by
            /// WriteHeader nor read by ReadHeader.
            /// </summary>
            public byte byteTableType;
            public TypeOfTables TablesType;
        }
        /// <summary>
        /// Тип таблиц - глобальные, локальные, данные или системные
        /// </summary>
        public enum TypeOfTables : int
        {
            /// <summary>
            /// Each member is a separate bit, so values can be combined into the mask SaveAllDB
            /// tests table types against.
            /// </summary>
            Global = 0x10,
            Local = 0x20,
            Data = 0x40,
            System = 0x80
        }

        /// <summary>
        /// Обновляет "справочник таблиц" в соответствии с реальным list-ом таблиц
        /// </summary>
        public static void CheckDescribedTables()
        {
            // Left join of every user table (xtype 'U') with its _MessageType row, if there is
            // one; ordering by refdate fixes the order in which rows are processed.
            MyDataTable dt = VDB.SQLExec("SELECT     sys.sysobjects.name, sys.sysobjects.refdate, _MessageType.*\n" +
                                        "FROM         sys.sysobjects LEFT OUTER JOIN\n" +
                                        "_MessageType ON sys.sysobjects.name = _MessageType.cTable\n" +
                                        "WHERE     (sys.sysobjects.xtype = 'U') order by sys.sysobjects.refdate");
            for (int irc = 0; irc < dt.Rows.Count; irc++)
            {
                string tblname = dt.GC(irc, "name").ToString();
                // Rows whose id column is empty get a new _MessageType row holding the caption and
                // the table name, both escaped through VDB.Escape.
                if (string.IsNullOrEmpty(dt.GC(irc, "id").ToString()))
                {
                    VDB.SQLExec("insert into _MessageType (cName,cTable) Values ('" + VDB.Escape(GetExPropery(tblname, "Caption")) + "','" + VDB.Escape(tblname) + "')");
                }
                // dt still holds the values from before any insert, so a row inserted just above
                // also has an empty cName here and gets the caption update whenever its caption is
                // non-empty.
                if (string.IsNullOrEmpty(dt.GC(irc, "cName").ToString()))
                {
                    string ncap = GetExPropery(tblname, "Caption");
                    if (!string.IsNullOrEmpty(ncap))
                        VDB.SQLExec("update _MessageType set cName = '" + VDB.Escape(ncap) + "' where cTable='" + VDB.Escape(tblname) + "'");
                }
            }
            MyDataTable dt1 = VDB.SQLExec("select * from _MessageType");
            if (dt1 != null && dt != null)
            {
                for (int i2 = 0; i2 < dt1.Rows.Count; i2++)
                {
                    // Catalogue rows whose cTable matches no current user table are deleted.
                    // Single quotes are doubled because DataTable.Select takes a filter expression
                    // with quoted literals.
                    if (dt.Select("name = '" + dt1.GC(i2, "cTable").ToString().Replace("'", "''") + "'").Length == 0)
                    {
                        VDB.SQLExec("delete from _MessageType where cTable='" + VDB.Escape(dt1.GC(i2, "cTable").ToString()) + "'");
                    }
                }
            }
            // The sorted name array must be built first, because GetTablesDescriptors reads it.
            _SortedTableNames = SortTableNames(GetAllTableNames());
            SortedTableNames = GetTablesDescriptors();
        }
        /// <summary>
        /// Удаляет устаревшие триггеры дампа и событий
        /// </summary>
        public static void CheckTriggers()
        {
            // Runs the trigger cleanup without a progress callback.
            KillTriggers(null);
        }

        /// <summary>
        /// Удаляет триггеры Архива
        /// </summary>
        /// <param name="callBack"></param>
        public static void KillTriggers(DBOperationCallBack callBack)
        {
            // Selects objects of type 'TA' and objects whose names begin with Dump_Trigger_ or
            // Event_Trigger_; 13 and 14 are the lengths of those prefixes.
            MyDataTable dtA = VDB.SQLExec("select name from sysobjects where xtype='TA' or left(name,13)='Dump_Trigger_' or left(name,14)='Event_Trigger_'");
            // The progress array holds {total, done}. The same instance is passed to every
            // callback call and updated in place, so a callback that keeps it sees later values.
            int[] TotalProcess = new int[2];
            if (dtA != null && dtA.Rows.Count > 0)
            {
                TotalProcess[0] = dtA.Rows.Count;
                TotalProcess[1] = 0;
                // A first call with done = 0 lets the callback set up its range before the first
                // drop.
                if (callBack != null)
                    callBack(TotalProcess);
                for (int i1 = 0; i1 < dtA.Rows.Count; i1++)
                {
                    VDB.SQLExec("DROP TRIGGER " + dtA.GC(i1, "name")?.ToString());
                    TotalProcess[1]++;
                    if (callBack != null) callBack(TotalProcess);
                }
            }
            else
            {
                // When there is nothing to drop, {1, 1} is reported so a progress bar still
                // reaches its end.
                TotalProcess[0] = 1;
                TotalProcess[1] = 1;
                if (callBack != null) callBack(TotalProcess);
            }
        }
    }
}

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// Holds optional overrides for drawing docking tab headers: a background brush that stays null
    /// until assigned, and a text colour that starts as SystemColors.ControlDark.
    /// </summary>
    public class OverrideTabDrawStyle
    {
        public System.Drawing.Brush TabHeaderBackGroundBrush;
        public System.Drawing.Color TabHeaderTextColor = System.Drawing.SystemColors.ControlDark;
    }
}
