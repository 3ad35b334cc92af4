/*
 * Serializes database tables into a compact binary dump and applies such dumps back through the
 * SMO object model (Server, Table, Index). WriteObject and ReadObject define the big-endian value
 * encoding. A dump is a header, then one-byte DumpOperations commands with their payloads, ending
 * with EOF. Export runs through SnapTable, SaveAllDB and the tree walkers, which write referenced
 * rows first. Import either executes while reading (ImportData on a stream) or builds
 * ImportElement objects through BuildImportElements, NextBlock and ParseSchema and applies each
 * with ImportData(ImportElement). All state is static, schema access is serialized on
 * lockSqlServer, and initialization must build SortedTableNames first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using DataBaseSQLite;
using Interfaces;
using Sets;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace Common.Dumper
{
    public class Dumper2
    {
        #region Declarations

        #region classes && enums

        /// <summary>
        /// Counters for one table in one export or import run. A new element is appended to
        /// LastDumpStatistics whenever a table starts, and the import and export code always
        /// updates the last element.
        /// </summary>
        public class DumpStatisticElement
        { 
            /// <summary>
            /// Inserted, Updated and Removed count rows handled without error. The *Errors fields
            /// count failed rows, and ErrorsText collects notes such as a table that has no keys.
            /// </summary>
            public string  TableName;
            public int     Inserted;
            public int     Updated;
            public int     Removed;
            public int     InsertErrors;
            public int     UpdateErrors;
            public int     RemoveErrors;
            public string  ErrorsText;

            public DumpStatisticElement() { }
            public DumpStatisticElement(string sTableName)
            { 
              TableName = sTableName;  
            }
        }
        
        //Представляет информацию об импортируемой таблице
        public class ImportProccessState
        { 
          /// <summary>
          /// Carries the reader's state from one NextBlock call to the next. Every block of one
          /// stream must be read with the same instance, because the table, the null map and the
          /// prepared SQL set up by one command are used by the following ones.
          /// </summary>
          public string     TableName;
          /// <summary>
          /// Running position in nulls. It is reset only by an explicit table change and advances
          /// by one for every column of every insert or update row, because one map covers all rows
          /// of a table.
          /// </summary>
          public int        ParamNumber;
          /// <summary>
          /// Last row's values in stream column order; for removes it holds the key values.
          /// </summary>
          public object[]   ReadValues;
          public bool       IsError;
          /// <summary>
          /// Set by the EOF command, by termination, or by a data command for a table whose schema
          /// is unknown. BuildImportElements keeps calling NextBlock until it is true.
          /// </summary>
          public bool       eof;
          public string     sqlinsert;
          public string     sqlremove;

          /// <summary>
          /// columnnames, columntypes, TableKeys and KeyDataType describe the local table and drive
          /// the generated SQL. The Read* fields describe the layout found in the stream, taken
          /// from the local table or from a TableSchema block, and drive how values are decoded.
          /// </summary>
          public string[]   columnnames;
          public string[]   columntypes;
          public String[]   TableKeys;
          public Type[]     KeyDataType;
          public string[]   ReadColumnNames;
          public string[]   ReadColumnTypes;
          public string[]   ReadKeyNames;
          public Type[]     ReadKeyDataType;
          /// <summary>
          /// Three statements per unique index: a select returning the key columns, an update and a
          /// delete, each matching on that index's columns. They are built only when the stream
          /// layout has an id column.
          /// </summary>
          public string[]   indexesSelect;
          public string[]   indexesUpdate;
          public string[]   indexesRemove;

          /// <summary>
          /// Column lists of the table's unique indexes, one string array per index.
          /// </summary>
          public Collection<string[]> indexes;
          /// <summary>
          /// One bit per cell, rows one after another. A set bit means the value is null and has no
          /// bytes in the stream.
          /// </summary>
          public BitArray   nulls;

          /// <summary>
          /// Parameter name with its leading '@' mapped to the value for the current row. It is
          /// cleared at each table change and before each row.
          /// </summary>
          public Hashtable  cmd = new Hashtable();
          public string     CommandText = "";
          public int        RowsAffected;

          /// <summary>
          /// Table name mapped to a Hashtable of incoming id → key of the existing local row found
          /// through a unique index. Later rows of child tables use it to rewrite their foreign-key
          /// values.
          /// </summary>
          public Hashtable  indexTranslations = new Hashtable();

          /// <summary>
          /// True when the target table is unknown locally. Rows are still decoded, so the stream
          /// stays aligned, but they produce no database work.
          /// </summary>
          public bool       BlockInput;
          /// <summary>
          /// False after a change to a table that is unknown locally, until a TableSchema block
          /// supplies the layout.
          /// </summary>
          public bool       SchemaIsKnown = true;

            public string setvalues;
            public string strcolumnnames;
            public string values;

            public string keystring;
            public string KeyList;
            public string strcolumntypes;
            /// <summary>
            /// Caller's object, passed unchanged to the events and stored in each ImportElement.
            /// </summary>
            public object TagObject;

        }

        /// <summary>
        /// Progress callbacks receive an int[2] holding the total and the number done.
        /// </summary>
        public delegate void DBOperationCallBack(object obj);

        /// <summary>
        /// Called after a row has been applied, with the table, the command text, its parameter
        /// table and the caller's tag. The return value is not read here.
        /// </summary>
        public delegate bool DataAfterImportItem(string TableName, string CommandText, Hashtable Hash, object TagObject);

        /// <summary>
        /// Handlers receive the arguments before a row is applied and may set Cancel to skip that
        /// row.
        /// </summary>
        public delegate bool DataBeforeImport(DataBeforeImportArguments Args);

        /// <summary>
        /// Given the stream already read once, returns a fresh stream positioned at the start.
        /// ImportData needs it when it first counts blocks and then imports.
        /// </summary>
        public delegate Stream InputStreamRestarterDelegate(Stream oldStream);

        /// <summary>
        /// Lets a handler rename the table read from the stream before it is looked up. Handled is
        /// passed by reference, but NextBlock does not act on it.
        /// </summary>
        public delegate void ReadTableNameWhenImportingDelegate(ref string TableName, ref bool Handled, object TagObject);

        /// <summary>
        /// Raised by m_GetTree after a table's rows and their dependent rows have been written.
        /// </summary>
        public delegate void SnappedTableDelegate(Stream stream, string TableName, string Where);

        /// <summary>
        /// Called by NextBlock when the stream names a table missing locally. It gets the stream
        /// positioned just after the table name and may return elements for that table.
        /// </summary>
        public delegate ImportElement[] UnknownTableInRecivedDataDelegate(string cTableName, Stream stream);

        /// <summary>
        /// Operations an ImportElement or a callback can describe.
        /// </summary>
        public enum DataBaseOperation : int 
        {
            Insert,
            Update, 
            Remove
        }

        /// <summary>
        /// Bit flags, so a set of types is tested with (type &amp; set) == type. ALLNodel_Tables =
        /// 0x10 | 0x20 | 0x40 = 0x70.
        /// </summary>
        public enum TypeOfTables 
        { 
            Global = 0x10,
            Local = 0x20,
            Data = 0x40,
            System = 0x80,
            /// <summary>
            /// The same 0x70 value that SaveAllDB writes as the header's table-type byte.
            /// </summary>
            ALLNodel_Tables = Global | Local | Data
        }

        /// <summary>
        /// Command bytes of the stream. A table change is followed by the table name, and the
        /// explicit kind also by a null map. Insert and Update are followed by the non-null values,
        /// Remove by the key values, TableSchema by a schema string, and EOF by nothing.
        /// </summary>
        public enum DumpOperations
        {
            TableChangeExplicit = 0,
            InsertData = 1,
            UpdateData = 2,
            RemoveData = 3,
            TableChangeImplicit = 4,
            EOF = 5,
            TableSchema = 6
        }

        /// <summary>
        /// In-memory form of the dump header. ReadHeader leaves Prinad null when the marker is
        /// wrong, and importers treat a null or empty Prinad as "no valid header".
        /// </summary>
        public struct DumpHeader
        {
            /// <summary>
            /// Identifier written by SaveAllDB from MyCodeIdentifier.
            /// </summary>
            public string Prinad;
            public string DBVersion;
            public DateTime dFrom;
            public DateTime dTo;
            /// <summary>
            /// Raw table-type byte from the header. TablesType is not filled by ReadHeader.
            /// </summary>
            public byte byteTableType;
            public TypeOfTables TablesType;
        }

        /// <summary>
        /// N, F and C in the DumpType extended property map to None, Full and Changing in
        /// GetTableDumpType.
        /// </summary>
        public enum DumpType {None = 0, Default = 1, Changing = 2, Full = 3}
        #endregion classes && enums

        #region static Fields

        /// <summary>
        /// Owner window for message boxes, and the form used to run DumperInitizlized on the UI
        /// thread.
        /// </summary>
        private static Form _InvokeForm;
        /// <summary>
        /// Copied from VDB.ConnectionString whenever InitDumpAsync succeeds in connecting.
        /// </summary>
        public static string ConnectionString;
        public static string MyCodeIdentifier;
        public static string XMLPath;
        /// <summary>
        /// Minimum age of the cached table list before BuildImportElements and GetTree refresh it:
        /// five minutes.
        /// </summary>
        public static TimeSpan TimeBetweeTablesRefresh = new TimeSpan(0,5,0);
        /// <summary>
        /// Serializes InitDumpAsync so that only one initialization is set up at a time.
        /// </summary>
        private static object LockObject = new object();
        
        /// <summary>
        /// Guards every use of sqlServer and sqlTables. The object model and its connection are
        /// shared by the UI, the background initializer and the thread-pool size refresh.
        /// </summary>
        public static object lockSqlServer = new object();
        /// <summary>
        /// Cleared at the start of a full import or SaveAllDB, and extended per table. It is not
        /// cleared by BuildImportElements or SnapTable on their own.
        /// </summary>
        public static Collection<DumpStatisticElement> LastDumpStatistics = new Collection<DumpStatisticElement>();

        /// <summary>
        /// Table descriptors in dependency order, with referenced tables first.
        /// CheckDescribedTables builds it, and it stays null until that has run once.
        /// </summary>
        public static Collection<TableDescriptor> SortedTableNames = null;

        /// <summary>
        /// Внешние ключи в колонках таблиц
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, System.Collections.Specialized.StringCollection> TableArrayWithRelations;

        public static System.Collections.Generic.Dictionary<string, int> TableNameToId;
 
        //Хранит список таблиц
        private static string[] _SortedTableNames = null;
        //Хранит ссылку на подключение к SQLServer
        public static Server sqlServer = null;
        /// <summary>
        /// Table collection of the connected database. All schema lookups use the "dbo" schema name
        /// with it.
        /// </summary>
        public static TableCollection sqlTables = null;
        /// <summary>
        /// Starts at MinValue, so the first BuildImportElements or GetTree always refreshes the
        /// table list.
        /// </summary>
        public static DateTime LastSqlTablesRefresh = DateTime.MinValue;
        //Флаг готовности
        public static bool _IsReady = false;

        /// <summary>
        /// Set when connecting failed and no table list is available. GetTableDescriptor stops
        /// waiting for readiness once it is set.
        /// </summary>
        private static bool _IsBroken = false;

        /// <summary>
        /// Used when bReadHeader is false. In that case the import runs whatever its Prinad holds.
        /// </summary>
        private static DumpHeader LastHeader;

        /// <summary>
        /// Rows already chosen for removal. CleanChangesPartTable appends to it and compares child
        /// rows against it.
        /// </summary>
        private static Collection<DataRow> KillingRows = null;

        private static SqlTransaction DumpTransaction = null;

        /// <summary>
        /// Pairs of {table name, id text} already written during one tree walk, so the same row is
        /// neither written nor descended into twice. GetTree and GetTreeTableNamesAndIDs clear it
        /// at their start.
        /// </summary>
        private static Collection<object[]> TreeWorkedTables = new Collection<object[]>();

        /// <summary>
        /// Read by GetTableDescriptor to stop waiting. Set by InitDumpAsync on connection failure
        /// and cleared on success.
        /// </summary>
        public static bool IsBroken 
        {
            get
            {
                return _IsBroken;
            }
            set
            { 
                _IsBroken = value;
            }
        }

        /// <summary>
        /// Reading this property has side effects. When the dumper is not ready and no
        /// initialization is running, it starts InitDumpAsync. When it is ready, it reopens a
        /// closed connection, and any failure there turns readiness off.
        /// </summary>
        public static bool IsReady
        { 
          get
          {
            if (!_IsReady)
            {
                // A null worker means initialization has never been started, and a worker that is
                // not busy means the last run finished without success.
                if (bgWorkerInitDumper == null || !bgWorkerInitDumper.IsBusy)
                {
                    InitDumpAsync(InvokeForm);
                }
            }
            try
            {
                // Checked only after the start attempt, so a caller polling this property keeps
                // triggering restarts until one succeeds.
                if (_IsReady)
                    if (sqlServer.ConnectionContext.SqlConnectionObject.State == System.Data.ConnectionState.Closed)
                        sqlServer.ConnectionContext.SqlConnectionObject.Open();
            }
            catch
            {
                // A connection that cannot be reopened marks the dumper not ready, so the next
                // read starts initialization again.
                _IsReady = false;
            }
            return _IsReady;
          } 
        }

        //Фоновый процесс запускающий процедуру инициализации
        private static BackgroundWorker bgWorkerInitDumper = null;
        
        //Form для синхронизации в методе InitDumps
        public static Form InvokeForm 
        {
          get {return _InvokeForm;}
          set 
          { 
            _InvokeForm = value;
            // Each assignment of a non-null form attaches a FormClosed handler, so closing that
            // form asks a running initialization to cancel.
            if (value != null)
            {
                _InvokeForm.FormClosed += new FormClosedEventHandler(_InvokeForm_FormClosed);
            }
          }
        }

        /// <summary>
        /// Raised on the invoke form's thread after a successful InitDumps. DumperStartInitalize is
        /// raised synchronously each time a worker run starts.
        /// </summary>
        public static event SimpleDelegate DumperInitizlized;
        public static event SimpleDelegate DumperStartInitalize;
        /// <summary>
        /// SnappedTable and the import events are static, so every handler sees every operation in
        /// the process.
        /// </summary>
        public static event SnappedTableDelegate SnappedTable;
        public static event UnknownTableInRecivedDataDelegate UnknownTableInRecivedData;
        public static event ReadTableNameWhenImportingDelegate ReadTableNameWhenImporting;

        /// <summary>
        /// BeforeItemInserted is raised for inserts, updates and removes alike. The name reflects
        /// only its first use.
        /// </summary>
        public static event DataBeforeImport        BeforeItemInserted;
        public static event DataAfterImportItem     AfterItemInserted;
        public static event DataAfterImportItem     AfterItemDeleted;

        /// <summary>
        /// Raised before the id translation and index lookups, with the raw row parameters; it
        /// cannot cancel the row.
        /// </summary>
        public static event DataBeforeImport GotDataForInserting ;

        /// <summary>
        /// Raised by SnapTable with the table and the output stream before anything is written for
        /// that table.
        /// </summary>
        public static event SimpleTemplateDouble<MyDataTable, Stream> GotDataForExporting;
        #endregion static Fields

        #endregion Declarations

        #region writes & reads

        /// <summary>
        /// Serializes one value by its runtime type name and returns its encoded size. With
        /// ReallyWrite false nothing is written, so the call only measures, as SaveChangesDataTable
        /// does with Stream.Null. Integers are big-endian, and strings and byte arrays carry a
        /// 4-byte length prefix. For example, the Int32 value 258 is written as 00 00 01 02 and the
        /// call returns 4.
        /// </summary>
        public static int WriteObject(Stream streamout, object obj, bool ReallyWrite)
        {
            string TypeName = obj.GetType().Name;

            switch (TypeName)
            {
                // Single byte as is.
                case "Int8":
                case "Byte":
                    if (ReallyWrite)
                    { 
                      streamout.WriteByte(System.Convert.ToByte(obj));
                    }
                return 1;
                
                case "UInt16":
                    UInt16 tempUInt16 = ((UInt16)obj);
                    if (ReallyWrite)
                    { 
                      // High byte first, for example 0x1234 becomes 12 34.
                      streamout.Write(new byte[2] { (Byte)(tempUInt16>>8), (Byte)(tempUInt16 & 255)}, 0, 2);
                    }
                return 2;

                case "Int16":
                    Int16 tempInt16 = ((Int16)obj);
                    if (ReallyWrite)
                    { 
                      // Shifting a negative Int16 keeps its sign bits, but each cast to Byte keeps
                      // only the low 8 bits, so −2 is written as FF FE.
                      streamout.Write(new byte[2] { (Byte)(tempInt16 >> 8), (Byte)(tempInt16 & 255) }, 0, 2);
                    }
                return 2;

                case "UInt32":
                    UInt32 tempUInt32 = ((UInt32)obj); 
                    if (ReallyWrite)
                    { 
                      // Four single-byte writes, most significant first, for example 0x01020304
                      // becomes 01 02 03 04.
                      streamout.WriteByte((Byte)(tempUInt32 >> 24)); 
                      streamout.WriteByte((Byte)(tempUInt32 >> 16));
                      streamout.WriteByte((Byte)(tempUInt32 >> 8)); 
                      streamout.WriteByte((Byte)(tempUInt32));
                    }
                return 4;

                case "Int32":
                    Int32 tempInt32 = (Int32) obj;
                    if (ReallyWrite)
                    { 
                      // The masks widen the value, and the cast to Byte keeps the low 8 bits of
                      // each shifted part, so −1 is written as FF FF FF FF and 258 as 00 00 01 02.
                      Byte[] tempByteArray = new Byte[4]
                      {((Byte)((tempInt32 & 0xff000000) >> 24)),
                       ((Byte)((tempInt32 & 0xff0000) >> 16)),
                       ((Byte)((tempInt32 & 0xff00) >> 8)),
                       ((Byte)(tempInt32 & 0xff))};
                      streamout.Write(tempByteArray, 0, 4);
                    }
                return 4;

                case "Int64":
                    Int64 temp = (Int64)obj;
                    if (ReallyWrite)
                    {
                        // Eight bytes, most significant first.
                        streamout.WriteByte((Byte)(temp >> 56));
                        streamout.WriteByte((Byte)(temp >> 48));
                        streamout.WriteByte((Byte)(temp >> 40));
                        streamout.WriteByte((Byte)(temp >> 32));
                        streamout.WriteByte((Byte)(temp >> 24));
                        streamout.WriteByte((Byte)(temp >> 16));
                        streamout.WriteByte((Byte)(temp >> 8));
                        streamout.WriteByte((Byte)(temp));
                    }
                return 8;

                case "DateTime":
                    // A date becomes the Int32 seconds count from GetDate2Bytes, so it takes 4
                    // bytes and loses any fraction of a second.
                    return WriteObject(streamout, GetDate2Bytes((DateTime)obj), ReallyWrite);

                case "String":
                    // The text is encoded with Encoding.Default and written as a length-prefixed
                    // byte array. ReadObject decodes with the same encoding, so writer and reader
                    // must agree on it. "ab" takes 4 + 2 = 6 bytes.
                    byte[] bytes = Encoding.Default.GetBytes(obj.ToString());
                    return WriteObject(streamout, bytes, ReallyWrite);

                case "Byte[]":
                    // The Int32 length comes first, then the bytes. The size returned is 4 +
                    // length, so 3 bytes take 7.
                    WriteObject(streamout, ((Byte[])obj).Length, ReallyWrite);
                    for (int cont = 0; ReallyWrite && cont < ((Byte[])obj).Length; cont++)
                    {
                        streamout.WriteByte(((Byte[])obj)[cont]);
                    }
                    return 4 + ((Byte[])obj).Length;

                case "Decimal":
                    // Written as current-culture text. Trailing zeros after a comma are removed
                    // and a dangling comma is dropped, so "12,500" becomes "12,5" and "3,00"
                    // becomes "3". The trimming looks only for a comma, so text with a dot
                    // separator is written unchanged.
                    decimal dnum = (decimal)obj;
                    string strnum = dnum.ToString();
                    while (strnum.EndsWith("0") && strnum.IndexOf(',')>-1)
                    {
                        strnum = strnum.Substring(0, strnum.Length - 1);
                    }
                    if (strnum.EndsWith(","))
                        strnum=strnum.Substring(0,strnum.Length - 1);
                    return WriteObject(streamout, strnum, ReallyWrite);

                case "Boolean":
                    if (ReallyWrite)
                    { 
                      // One byte: 1 for true, 0 for false.
                      if ((bool)obj)
                        streamout.WriteByte(System.Convert.ToByte(1));
                      else
                        streamout.WriteByte(System.Convert.ToByte(0));
                    }
                  return 1;
                case "Double":
                    double dbl = (double)obj;
                    // Written as current-culture text. ReadObject turns both ',' and '.' into the
                    // local separator before parsing it.
                    return WriteObject(streamout, dbl.ToString(), ReallyWrite);
                
                // Writes the bit count as an Int32, then the bits packed most significant first,
                // eight per byte, with the last byte padded with zeros on the right. For example,
                // the 10 bits 1011001110 give the count 10 and then the bytes 10110011 and
                // 10000000, for 4 + 2 = 6 bytes.
                case "BitArray":
                    byte temporaryByte=0;
                    BitArray barr = ((BitArray)obj);
                    int returnValue = 0;
                    returnValue += WriteObject(streamout, barr.Count, ReallyWrite);
                    if (barr.Count  > 0)
                    {
                        temporaryByte = 0;
                        for (int cont=0; cont < barr.Count; cont++)
                        {
                            temporaryByte <<=1;
                            temporaryByte |= (Byte)(barr[cont]?1:0);
                            if ((cont + 1) % 8 == 0)
                            {
                                returnValue += WriteObject(streamout, temporaryByte, ReallyWrite);
                                temporaryByte = 0;
                            }
                        }
                        if (barr.Count % 8 != 0)
                        {
                            // Shifts the remaining bits to the top of the byte: with 2 leftover
                            // bits "10", 8 − 2 = 6 shifts give 10000000.
                            temporaryByte <<= 8 - (barr.Count % 8);
                            returnValue += WriteObject(streamout, temporaryByte, ReallyWrite);
                            temporaryByte = 0;
                        }
                    }
                    return returnValue;

                default:
                    // An unsupported type shows a message box, writes nothing and reports 0 bytes.
                    MessageBox.Show(_InvokeForm,"Запись неизвестного типа в файл!!\n" + obj.GetType().Name);
                    return 0;
            }
        }

        /// <summary>
        /// Reverse of WriteObject for a given DumperDataType, reporting the number of bytes
        /// consumed through bytesread. The caller must already know the type of the next value,
        /// because the stream carries no type tags.
        /// </summary>
        public static object ReadObject(Stream streamin, DumperDataType ObjectType, out int bytesread)
        {
            switch(ObjectType)
            {
                case DumperDataType.Byte:
                    bytesread = 1;
                    // At the end of the stream ReadByte returns −1 and Convert.ToByte throws. The
                    // byte-array loop below and the import loops depend on that exception to stop.
                    return Convert.ToByte(streamin.ReadByte());

                case DumperDataType.Int16:
                    bytesread = 2;
                    // High byte first. unchecked keeps values above 32767 as negatives: FF FE
                    // gives 65534, which becomes −2.
                    return unchecked((Int16)(streamin.ReadByte() * 256 + streamin.ReadByte()));

                case DumperDataType.Int32:
                    bytesread = 4;
                    byte[] Buffer = new byte[4];
                    int got = 0, n;
                    while (got < 4 && (n = streamin.Read(Buffer, got, 4 - got)) > 0) got += n;
                    return Convert.ToInt32((Buffer[0] << 24) + 
                                           (Buffer[1] << 16) + 
                                           (Buffer[2] << 8) + 
                                            Buffer[3]);
                
                case DumperDataType.Int64:
                    bytesread = 8;
                    byte[] Buffer2 = new byte[8];
                    int got2 = 0, n2;
                    while (got2 < 8 && (n2 = streamin.Read(Buffer2, got2, 8 - got2)) > 0) got2 += n2;
                    // Each byte is widened to Int64 before shifting, so the high bytes are not
                    // lost in 32-bit arithmetic.
                    return Convert.ToInt64((((Int64)Buffer2[0]) << 56) +
                                           (((Int64)Buffer2[1]) << 48) +
                                           (((Int64)Buffer2[2]) << 40) +
                                           (((Int64)Buffer2[3]) << 32) +
                                           (((Int64)Buffer2[4]) << 24) + 
                                           (Buffer2[5] << 16) + 
                                           (((Int64)Buffer2[6]) << 8) + 
                                           Buffer2[7]);

                case DumperDataType.DateTime:
                    bytesread = 4;
                    // Four bytes of seconds, turned back into a date by GetDateFromBytes.
                    return GetDateFromBytes((int)ReadObject(streamin, DumperDataType.Int32, out bytesread));

                case DumperDataType.String:
                    bytesread = 0;
                    byte[] buffer = (byte[])ReadObject(streamin, DumperDataType.ByteArray, out bytesread);
                    // A length-prefixed byte array decoded with Encoding.Default. bytesread
                    // includes the 4-byte prefix.
                    return Encoding.Default.GetString(buffer);

                case DumperDataType.ByteArray:
                    // Reads the Int32 length, then that many single bytes. If the stream ends
                    // early the loop stops and the rest of the array stays zero. bytesread starts
                    // at 4 from the length and grows by one per byte.
                    int itemcount = (Int32)ReadObject(streamin, DumperDataType.Int32, out bytesread);
                    byte[] bytes = new byte[itemcount];
                    for (int cont = 0; cont < itemcount; cont++)
                    {
                        try
                        {
                            bytes[cont] = (Byte)ReadObject(streamin, DumperDataType.Byte);
                            bytesread++;
                        }
                        catch
                        {
                            break;
                        }
                    }
                    return bytes;

                case DumperDataType.Decimal:
                    string decimalstring = (string)ReadObject(streamin, DumperDataType.String, out bytesread);
                    decimal result;
                    // Both ',' and '.' are replaced with the local separator before parsing, so
                    // text written under either convention parses. Text that still fails to parse
                    // gives null.
                    if (decimal.TryParse(decimalstring.Replace(',', GlobSet.SystemNumberSeparator).Replace('.', GlobSet.SystemNumberSeparator), out result))
                        return result;
                    else
                        return null;

                case DumperDataType.Boolean:
                    bytesread = 1;  
                    // Only the byte 1 counts as true. Any other byte, including −1 at the end of
                    // the stream, gives false.
                    return ((streamin.ReadByte() == 1) ? true : false);

                case DumperDataType.Double:
                    string doublestring = (string)ReadObject(streamin, DumperDataType.String, out bytesread);
                    double r = 0;
                    if (double.TryParse(doublestring.Replace(',', GlobSet.SystemNumberSeparator).Replace('.', GlobSet.SystemNumberSeparator), out r))
                        return r;
                    else
                        return null;

                // Reads the bit count, then ceil(count / 8) bytes, unpacking each from its top bit
                // into positions cont*8 to cont*8+7. The checks against Count skip the padding
                // bits of the last byte, so a count of 10 reads 2 bytes and uses 2 bits of the
                // second one. A stream that ends inside the map returns null.
                case DumperDataType.BitArray:
                    int bytesreaded = 0;
                    int bitsreaded = (Int32)ReadObject(streamin, DumperDataType.Int32, out bytesreaded);
                    BitArray rbitarr = new BitArray(bitsreaded);
                    for (int cont=0; cont < ((bitsreaded / 8) + ((bitsreaded % 8 > 0)?1:0)); cont++)
                    {
                        int wbyte = streamin.ReadByte();
                        if (wbyte < 0)
                        {
                            bytesread = bytesreaded;
                            return null;
                        }
                        byte b = (byte)wbyte;
                        bytesreaded++;
                        if (cont * 8 >= rbitarr.Count)
                            break;
                        rbitarr.Set(cont * 8, ((Byte)(b & 0x80) > 0));
                        if (cont * 8 + 1 >= rbitarr.Count)
                            break;
                        rbitarr.Set(cont * 8 + 1, ((Byte)(b & 0x40) > 0));
                        if (cont * 8 + 2 >= rbitarr.Count)
                            break;
                        rbitarr.Set(cont * 8 + 2, ((Byte)(b & 0x20) > 0));
                        if (cont * 8 + 3 >= rbitarr.Count)
                            break;
                        rbitarr.Set(cont * 8 + 3, ((Byte)(b & 0x10) > 0));
                        if (cont * 8 + 4 >= rbitarr.Count)
                            break;
                        rbitarr.Set(cont * 8 + 4, ((Byte)(b & 0x8) > 0));
                        if (cont * 8 + 5 >= rbitarr.Count)
                            break;
                        rbitarr.Set(cont * 8 + 5, ((Byte)(b & 0x4) > 0));
                        if (cont * 8 + 6 >= rbitarr.Count)
                            break;
                        rbitarr.Set(cont * 8 + 6, ((Byte)(b & 0x2) > 0));
                        if (cont * 8 + 7 >= rbitarr.Count)
                            break;
                        rbitarr.Set(cont * 8 + 7, ((Byte)(b & 0x1) > 0));
                    }
                    bytesread = bytesreaded;
                    return rbitarr;

                default:
                    MessageBox.Show(_InvokeForm, "Чтение неизвестного типа из файла!!");
                    bytesread = 0;
                    return null;
            }
        }

        /// <summary>
        /// Same as the typed overload, for callers that do not need the byte count.
        /// </summary>
        public static object ReadObject(Stream streamin, DumperDataType ObjectType)
        {
            int g;
            return ReadObject(streamin, ObjectType, out g);
        }

        /// <summary>
        /// Maps a .NET short type name such as "Int32" or "Byte[]" to DumperDataType by enum name,
        /// then reads. A read error returns null instead of throwing. An unknown name makes
        /// Enum.Parse throw before the try, so that error propagates.
        /// </summary>
        public static object ReadObject(Stream streamin, string StringType)
        {
            DumperDataType ObjectType = DumperDataType.BitArray;
            if (StringType == "Byte[]")
                ObjectType = DumperDataType.ByteArray;
            else
                ObjectType = (DumperDataType)Enum.Parse(typeof(DumperDataType), StringType);
            int g = 0;
            object res = null;
            try
            {
                res = ReadObject(streamin, ObjectType, out g);
            }
            catch
            {
                return null;
            }
            return res;
        }

        /// <summary>
        /// Current local time as whole seconds since the epoch used throughout the dump format. An
        /// Int32 holds about 68 years of seconds after that epoch.
        /// </summary>
        public static int GetDate2Bytes()
        {
            return (int)((DateTime.Now.Ticks - new DateTime(2000, 1, 1).Ticks) / 10000000L);
        }

        public static int GetDate2Bytes(DateTime date)
        {
            // Divides by 10,000,000 ticks per second and truncates toward zero, so 1.9 s after the
            // epoch becomes 1. Dates before the epoch give negative values.
            return (int)((date.Ticks - new DateTime(2000, 1, 1).Ticks) / 10000000L);
        }

        /// <summary>
        /// Декодирование даты(кол-во прошедших секунд после 01.01.2000) в формат DateTime
        /// </summary>
        /// <param name="twobytes">Представляет кол-во секунд прошедших после 01.01.2000</param>
        /// <returns>Возвращает объект DateTime</returns>
        private static DateTime GetDateFromBytes(int twobytes)
        { 
          // Inverse of GetDate2Bytes. A plain positive tick count passed to FromBinary produces a
          // DateTime of unspecified kind.
          return DateTime.FromBinary((((Int64)twobytes) * 10000000) + new DateTime(2000, 1, 1).Ticks);
        }

        /// <summary>
        /// Создает схему таблицы, которая может переваривать процедура Dumper2.ParseSchema
        /// </summary>
        /// <param name="TableName">Название таблицы</param>
        /// <returns>Имена и типы колонок таблицы разделенные знаком |</returns>
        public static string GetWritableSchema(string TableName)
        {
            // Builds "name|Type" pairs joined by '|', with key columns prefixed by '@'. For
            // example, id (key, Int32) and cName (String) give "@id|Int32|cName|String".
            // Substring(7) strips the "System." prefix from the full type name, and ParseSchema
            // adds it back.
            string result = "";
            string[] column;
            string[] types;
            GetTableColumns(TableName, out column, out types);
            string[] keys = GetTableKeys(TableName);
            for (int i = 0; i < column.Length; i++)
            {
                result += "|" + ((Array.IndexOf(keys, column[i]) >= 0) ? "@" : "") + column[i] + "|" + types[i].Substring(7);
            }
            // Removes the leading '|' added by the first pair.
            result = result.Substring(1);
            return result;
        }

        /// <summary>
        /// Returns the columns of the primary-key index, or an empty array when there is none. The
        /// index scan runs three times. When reading IndexKeyType fails, the table's index list is
        /// refreshed and the next pass retries. If the refresh itself fails, i = 5 ends the outer
        /// loop.
        /// </summary>
        public static string[] GetTableKeys(string tablename)
        {
            IndexedColumnCollection keycolls = null;
            lock (lockSqlServer)
            {
                for (int i = 0; i < 3; i++)
                {
                    foreach (Index ind in sqlTables[tablename, "dbo"].Indexes)
                    {
                        try
                        {
                            if (ind.IndexKeyType == IndexKeyType.DriPrimaryKey)
                            {

                                keycolls = ind.IndexedColumns;
                            }
                        }
                        catch
                        {
                            try
                            {
                                sqlTables[tablename, "dbo"].Indexes.Refresh();
                            }
                            catch
                            {
                                i = 5;
                                break;
                            }
                        }
                    }
                }
                int icount = 0;
                // Without a primary key icount stays 0, which gives an empty array instead of
                // null. Callers test Length == 0.
                if (keycolls != null)
                {
                    icount = keycolls.Count;
                }
                string[] result = new string[icount];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = keycolls[i].Name;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the column lists of all unique indexes, the primary key included when it is
        /// unique, each list in index column order. An unknown table gives an empty collection.
        /// </summary>
        public static Collection<string[]> GetTableIndexes(string tableName)
        {
            Collection<string[]> result = new Collection<string[]>();
            lock (lockSqlServer)
            {
                if (sqlTables.Contains(tableName, "dbo"))
                {
                    IndexCollection temp = sqlTables[tableName, "dbo"].Indexes;
                    for (int cont = 0; cont < temp.Count; cont++)
                    {
                        if (temp[cont].IsUnique)
                        {
                            string[] strArray = new string[temp[cont].IndexedColumns.Count];
                            for (int c = 0; c < temp[cont].IndexedColumns.Count; c++)
                            {
                                strArray[c] = temp[cont].IndexedColumns[c].Name;
                            }
                            result.Add(strArray);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Takes column types from the result schema of a one-row query, so the table needs no
        /// rows. A column missing from the result makes GetOrdinal throw.
        /// </summary>
        private static Type[] GetColumnTypes(string tablename, string[] columns)
        {
            Type[] types = new Type[columns.Length];
            lock (lockSqlServer)
            {
                IDataReader rd = sqlServer.ConnectionContext.ExecuteReader("select * from " + tablename + " limit 1");
                for (int i = 0; i < columns.Length; i++)
                {
                    types[i] = rd.GetFieldType(rd.GetOrdinal(columns[i]));
                }
                rd.Close();
            }
            return types;
        }

        /// <summary>
        /// Short type names such as "Int32", the form that ReadObject(Stream, string) and
        /// DecodeOneLine accept.
        /// </summary>
        private static string[] GetColumnTypesString(string tablename, string[] columns)
        {
            string[] types = new string[columns.Length];
            lock (lockSqlServer)
            {
                IDataReader rd = sqlServer.ConnectionContext.ExecuteReader("select * from " + tablename + " limit 1");
                for (int i = 0; i < columns.Length; i++)
                {
                    types[i] = rd.GetFieldType(rd.GetOrdinal(columns[i])).Name;
                }
                rd.Close();
            }
            return types;
        }

        /// <summary>
        /// Full type names such as "System.Int32".
        /// </summary>
        private static string[] GetColumnTypesStringFull(string tablename, string[] columns)
        {
            string[] types = new string[columns.Length];
            lock (lockSqlServer)
            {
                IDataReader rd = sqlServer.ConnectionContext.ExecuteReader("select * from " + tablename + " limit 1");
                for (int i = 0; i < columns.Length; i++)
                {
                    types[i] = rd.GetFieldType(rd.GetOrdinal(columns[i])).FullName;
                }
                rd.Close();
            }
            return types;
        }

        /// <summary>
        /// All columns in table order, with full type names. GetWritableSchema and the import loop
        /// depend on the "System." prefix.
        /// </summary>
        private static void GetTableColumns(string tablename, out string[] columnnames, out string[] columntypes)
        {
            lock (lockSqlServer)
            {
                using (IDataReader rd = sqlServer.ConnectionContext.ExecuteReader("select * from " + tablename + " limit 1"))
                {
                    columnnames = new string[rd.FieldCount];
                    columntypes = new string[rd.FieldCount];
                    for (int cont = 0; cont < columnnames.Length; cont++)
                    {
                        columnnames[cont] = rd.GetName(cont);
                        columntypes[cont] = rd.GetFieldType(cont).FullName;
                    }
                    rd.Close();
                }
            }
        }

        /// <summary>
        /// Referenced table of each foreign key, one entry per key, so a table referenced by two
        /// keys appears twice. Returns null for an unknown table or on any error, and
        /// SortTableNames treats null as "no parents".
        /// </summary>
        private static string[] GetForeignTables(string tablename)
        {
            try
            {
                if (sqlTables.Contains(tablename, "dbo") )
                {
                    lock (lockSqlServer)
                    {
                        ForeignKeyCollection fks = sqlTables[tablename, "dbo"].ForeignKeys;
                        string[] result = new string[fks.Count];
                        for (int i = 0; i < fks.Count; i++)
                        {
                            result[i] = fks[i].ReferencedTable;
                        }
                        return result;
                    }  
                }
                else 
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same list, plus each key's own columns in MyFields and the referenced index's columns in
        /// ForeignFields, all three aligned by position. A null name returns nulls, and the table
        /// is expected to exist.
        /// </summary>
        public static string[] GetForeignTables(string tablename, out Collection<StringCollection> MyFields, out Collection<StringCollection> ForeignFields)
        {
            lock (lockSqlServer)
            {
                if (tablename == null)
                {
                    MyFields = null;
                    ForeignFields = null;
                    return null;
                }
                ForeignKeyCollection fks = sqlTables[tablename, "dbo"].ForeignKeys;
                string[] result = new string[fks.Count];
                MyFields = new Collection<StringCollection>();
                ForeignFields = new Collection<StringCollection>();
                for (int i = 0; i < fks.Count; i++)
                {
                    result[i] = fks[i].ReferencedTable;
                    StringCollection my = new StringCollection();
                    StringCollection other = new StringCollection();
                    for (int j = 0; j < fks[i].Columns.Count; j++)
                    {
                        my.Add(fks[i].Columns[j].Name);
                    }
                    MyFields.Add(my);
                    // The referenced side comes from the index named by ReferencedKey, so a
                    // composite key keeps its column order.
                    IndexedColumnCollection icc = sqlTables[fks[i].ReferencedTable, "dbo"].Indexes[fks[i].ReferencedKey].IndexedColumns;
                    for (int j = 0; j < icc.Count; j++)
                    {
                        other.Add(icc[j].Name);
                    }
                    ForeignFields.Add(other);
                }
                return result;
            }
        }

        /// <summary>
        /// Обьединяет два массива
        /// !!!!Элементы обоих массивов должны быть уникальны!!!
        /// </summary>
        /// <typeparam name="T">Тип определяющий новый массив</typeparam>
        /// <typeparam name="FollowT">Тип второго (следящего) массива </typeparam>
        /// <param name="array1">Массив на основании которого делается новый массив</param>
        /// <param name="array2">Массив который обяъединяется с первым</param>
        /// <param name="FollowArray">Второй (следящий) массив нужный для определения соответственности</param>
        /// <returns>Обьединение элементов обоих массивов</returns>
        static private T[] CrossArray<T, FollowT>(T[] array1, T[] array2, ref FollowT[] FollowArray)
        {
            ArrayList arres = new ArrayList();
            ArrayList miniArr = new ArrayList();
            for (int cont = 0; cont < array2.Length; cont++)
            {
                if (Array.IndexOf(array1, array2[cont]) >= 0)
                {
                    arres.Add(array2[cont]);
                    miniArr.Add(FollowArray[cont]);
                }
            }
            FollowArray = (FollowT[])miniArr.ToArray(typeof(FollowT));
            return (T[])arres.ToArray(typeof(T));
        }

        /// <summary>
        /// Elements of Ar1 that also occur in Ar2, in Ar1's order.
        /// </summary>
        static private string[] CrossStringArray(string[] Ar1, string[] Ar2)
        {
            ArrayList arres = new ArrayList();
            for (int cont = 0; cont < Ar1.Length; cont++)
            {
                if (Array.IndexOf(Ar2, Ar1[cont]) >= 0)
                {
                    arres.Add(Ar1[cont]);
                }
            }
            return (string[])arres.ToArray(typeof(string));
        }

        /// <summary>
        /// Same intersection for Type arrays, in Ar1's order.
        /// </summary>
        static private Type[] CrossTypeArray(Type[] Ar1, Type[] Ar2)
        {
            ArrayList arres = new ArrayList();
            for (int cont = 0; cont < Ar1.Length; cont++)
            {
                if (Array.IndexOf(Ar2, Ar1[cont]) >= 0)
                {
                    arres.Add(Ar1[cont]);
                }
            }
            return (Type[])arres.ToArray(typeof(Type));
        }

        /// <summary>
        /// Сортирует таблицы согласно их вложенности и зависиомости друг от друга
        /// </summary>
        /// <param name="tablenames">Названия таблиц для сортировки</param>
        /// <returns>Сортированные таблицы</returns>
        private static string[] SortTableNames(string[] tablenames)
        {
            // Orders tables so that each comes after the tables its foreign keys reference. A
            // table without keys is appended when met. For any other table the method collects
            // levels: the table, then the tables it references, then theirs, skipping tables
            // already placed and self-references. It then appends the levels deepest first. For
            // example, C→B→A gives A, B, C.
            ArrayList SortedTableNames = new ArrayList();
            for (int cont = 0; cont < tablenames.Length; cont++)
            {
                string tn = tablenames[cont];
                // Names already placed are blanked in the caller's array, which is changed in
                // place, so each table is handled once.
                if (tn != "")
                {
                    string[] tables = GetForeignTables(tn);
                    if (tables == null || tables.Length == 0)
                    {
                        SortedTableNames.Add(tn);
                        tablenames[cont] = "";
                        continue;
                    }
                    else
                    {
                        ArrayList Hier = new ArrayList();
                        ArrayList temparr = new ArrayList();
                        ArrayList nexttemparr = new ArrayList();
                        temparr.Add(tn);
                        Hier.Add(temparr);
                        nexttemparr.AddRange(tables);
                        // The depth is capped at the number of tables, which ends the walk on a
                        // reference cycle.
                        while (nexttemparr.Count > 0 && Hier.Count < tablenames.Length)
                        {
                            Hier.Add(nexttemparr);
                            temparr = nexttemparr;
                            nexttemparr = new ArrayList();
                            foreach (object res in temparr)
                            {
                                tables = GetForeignTables(res.ToString());
                                if (tables != null)
                                {

                                    foreach (string tres in tables)
                                    {
                                        // Self-references and tables already placed are not
                                        // followed again.
                                        if (tres != res.ToString())
                                            if (!SortedTableNames.Contains(tres))
                                            {
                                                if (!nexttemparr.Contains(tres))
                                                {
                                                    nexttemparr.Add(tres);
                                                }
                                            }
                                    }
                                }
                            }
                        }
                        // Deepest level first, so referenced tables come before the tables that
                        // point to them.
                        for (int i = Hier.Count - 1; i >= 0; i--)
                        {
                            temparr = Hier[i] as System.Collections.ArrayList;
                            foreach (object o in temparr)
                            {
                                if (!SortedTableNames.Contains(o))
                                {
                                    SortedTableNames.Add(o);
                                    int index = Array.IndexOf(tablenames, o.ToString());
                                    if (index >= 0)
                                    {
                                        tablenames[index] = "";
                                    }
                                }
                            }
                        }
                        Hier.Clear();
                    }
                }
            }
            return (string[])SortedTableNames.ToArray(typeof(string));
        }

        /// <summary>
        /// Names in sqlTables order, or null before initialization has loaded the table list.
        /// </summary>
        public static string[] GetAllTableNames()
        {
            if (sqlTables != null)
            {
                string[] tempArr = new string[sqlTables.Count];
                for (int i = 0; i < tempArr.Length; i++)
                {
                    tempArr[i] = sqlTables[i].Name;
                }
                return tempArr;
            }
            else
                return null;
        }
        #endregion writes & reads

        #region Initializations

        /// <summary>
        /// Блокирующий метод инициализации
        /// </summary>
        /// <param name="MainFormInt">ссылка на Form для синхронизации со своим потоком</param>
        public static void InitDumps(Form MainFormInt)
        {
      
          // Cleared first, so callers of IsReady see "not ready" until this run finishes.
          _IsReady = false;
          InvokeForm = MainFormInt;
          try
          {
            // Syncs _MessageType and builds _SortedTableNames and SortedTableNames. An empty
            // result leaves the dumper not ready.
            CheckDescribedTables();
            if (SortedTableNames.Count > 0)
            {
                // Drops the dump and event triggers before readiness is set.
                CheckTriggers();
                // Оповещаем о удачной инициализации
                if (DumperInitizlized != null)
                {
                    // Raised on the form's UI thread through BeginInvoke, and only when a live
                    // form was given. Without one no notification is sent.
                    if (InvokeForm != null && !InvokeForm.IsDisposed && MainFormInt != null)
                        InvokeForm.BeginInvoke(DumperInitizlized);
                }
                _IsReady = true;
            }
            else
                _IsReady = false;       
          }
          catch (Exception x)
          {
              // Any failure is logged and leaves the dumper not ready, so the next read of IsReady
              // tries again.
              Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(x);
              _IsReady = false;
          }
        }

        /// <summary>
        /// Не блокирующий метод инициализации
        /// </summary>
        /// <param name="MainFormInt">Ссылка на User Form для синхронизации со своим потоком</param>
        public static void InitDumpAsync(Form MainFormInt)
        {
            // Sets up sqlServer and sqlTables synchronously from VDB.ConnectionString, then runs
            // InitDumps on a background worker. If connecting fails it logs the error, marks the
            // dumper not ready, and marks it broken only when no table list is available, so
            // GetTableDescriptor stops waiting.
            lock (LockObject)
            {
                if (bgWorkerInitDumper != null && bgWorkerInitDumper.IsBusy == true)
                    return;
                else
                {
                    try
                    {
                        // The connection object is used only to split the connection string into a
                        // data source and a database name, and it is disposed right after.
                        System.Data.SQLite.SQLiteConnection cn = new System.Data.SQLite.SQLiteConnection(VDB.ConnectionString);
                        sqlServer = new Server(cn.DataSource);
                        sqlServer.ConnectionContext.ConnectionString = VDB.ConnectionString;
                        sqlTables = sqlServer.Databases[cn.Database].Tables;
                        cn.Dispose();
                        lock (lockSqlServer)
                        {
                            // Connecting is done under lockSqlServer, like every other use of the
                            // shared connection.
                            sqlServer.ConnectionContext.Connect();
                        }
                        IsBroken = false;
                    }
                    catch (Exception ex)
                    {
                        _IsReady = false;
                        if (sqlTables == null || sqlTables.Count == 0)
                        {
                            IsBroken = true;
                        }
                        Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(ex);
                        return;
                    }
                    // The worker is created once and reused. Its handlers are attached only at
                    // creation, so they are never added twice.
                    if (bgWorkerInitDumper == null)
                    {
                        bgWorkerInitDumper = new BackgroundWorker();
                        //Запуск процедуры инициализации
                        bgWorkerInitDumper.DoWork += new DoWorkEventHandler(bgWorkerInitDumper_DoWork);
                        //Завершение процедуры инициализации
                        bgWorkerInitDumper.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorkerInitDumper_RunWorkerCompleted);
                        bgWorkerInitDumper.WorkerSupportsCancellation = true;
                    }
                    ConnectionString = VDB.ConnectionString;
                    // If the worker is busy at this point, for example because RunWorkerCompleted
                    // restarted it, it is asked to cancel and nothing more starts here.
                    if (bgWorkerInitDumper.IsBusy)
                    {
                        bgWorkerInitDumper.CancelAsync();
                        return;
                    }

                    if (DumperStartInitalize != null)
                    {
                        // Сообщаем о начале процедуры инициализации
                        DumperStartInitalize.Invoke();
                    }
                    // The form is passed as the worker argument, so InitDumps receives it on the
                    // worker thread.
                    bgWorkerInitDumper.RunWorkerAsync(MainFormInt);
                }
            }
        }

        private static void bgWorkerInitDumper_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run is restarted at once and DumperStartInitalize is raised again. The
            // restart passes no argument, so that run calls InitDumps with a null form and sets
            // InvokeForm to null.
            if (e.Cancelled)
            {
                if (DumperStartInitalize != null)
                {
                    DumperStartInitalize.Invoke();
                }
                bgWorkerInitDumper.RunWorkerAsync();
            }
        }

        private static void bgWorkerInitDumper_DoWork(object sender, DoWorkEventArgs e)
        {
            // Процедура инициализации
            InitDumps(e.Argument as Form);
        }

        private static void _InvokeForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the invoke form asks a running initialization to cancel.
            if (bgWorkerInitDumper.IsBusy)
            {
                bgWorkerInitDumper.CancelAsync();
            }
        }

        /// <summary>
        /// Деинициализация
        /// </summary>
        public static void DeInitDumps()
        {
        }
        #endregion Initializations
       
        #region Functions

        /// <summary>
        /// Возвращает коллекцию дочерних таблиц запрошенной таблицы
        /// </summary>
        /// <param name="table">Запрашиваемая таблица</param>
        /// <returns>Возвращает коллекцию дочерних таблиц запрошенной таблицы</returns>
        public static StringCollection GetChildTables(string table)
        {
            // Tables that have a cascade-delete foreign key to this table, compared without regard
            // to case, with self-references excluded. A child with two such keys is listed twice.
            lock (lockSqlServer)
            {
                string lowercasedtable = table.ToLower();
                StringCollection res = new StringCollection();
                foreach (Table tablename in sqlTables)
                {
                    if (tablename.Name.ToLower() != lowercasedtable)
                        foreach (ForeignKey fk in tablename.ForeignKeys)
                        {
                            if (fk.ReferencedTable.ToLower() == lowercasedtable && fk.DeleteAction == ForeignKeyAction.Cascade)
                            {
                                res.Add(tablename.Name);
                            }
                        }
                }
                return res;
            }
        }

        public static StringCollection GetChildTables(string table, out Collection<StringCollection> my, out Collection<StringCollection> their)
        {
            // This overload lists every referencing table, not only those with cascade delete.
            return GetChildTables(table, false, out my, out their);
        }

        /// <summary>
        /// For each matching foreign key, returns the child table's name, the referenced index
        /// columns of this table in my, and the child's key columns in their, all aligned by
        /// position. Keys without columns are skipped.
        /// </summary>
        public static StringCollection GetChildTables(string table, bool OnlyCascades, out Collection<StringCollection> my , out Collection<StringCollection> their)
        {
            lock (lockSqlServer)
            {
                StringCollection res = new StringCollection();
                my = new Collection<StringCollection>();
                their = new Collection<StringCollection>();
                foreach (Table tablename in sqlTables)
                {
                    if (tablename.Name.ToLower() != table.ToLower())
                        foreach (ForeignKey fk in tablename.ForeignKeys)
                        {
                            if (fk.ReferencedTable.ToLower() == table.ToLower() && fk.Columns.Count > 0)
                            {
                                // With OnlyCascades false every referencing key counts, and with
                                // it true only cascade-delete keys count.
                                if (!OnlyCascades || (OnlyCascades && fk.DeleteAction == ForeignKeyAction.Cascade))
                                {
                                    res.Add(tablename.Name);

                                    StringCollection column_my = new StringCollection();
                                    StringCollection column_their = new StringCollection();

                                    foreach (IndexedColumn ic in sqlTables [table, "dbo"].Indexes[fk.ReferencedKey].IndexedColumns)
                                    {
                                        column_my.Add(ic.Name);
                                    }
                                    foreach (ForeignKeyColumn fkc in fk.Columns)
                                    {
                                        column_their.Add(fkc.Name);
                                    }
                                    my.Add(column_my);
                                    their.Add(column_their);
                                }
                            }
                        }
                }
                return res;
            }
        }

        /// <summary>
        /// Возвращает коллекцию дочерних таблиц запрошенной таблицы, без каскадного удаления
        /// </summary>
        /// <param name="table">Запрашиваемая таблица</param>
        /// <returns>Возвращает коллекцию дочерних таблиц запрошенной таблицы</returns>
        public static StringCollection GetChildTablesNeedParent(string table, bool OnlyCascades, out Collection<StringCollection> my, out Collection<StringCollection> their)
        {
            // Same output as GetChildTables, limited to keys whose delete action is NoAction, that
            // is, children whose rows block deletion of the parent.
            lock (lockSqlServer)
            {
                StringCollection res = new StringCollection();
                my = new Collection<StringCollection>();
                their = new Collection<StringCollection>();
                foreach (Table tablename in sqlTables)
                {
                    if (tablename.Name.ToLower() != table.ToLower())
                        foreach (ForeignKey fk in tablename.ForeignKeys)
                        {
                            if (fk.ReferencedTable.ToLower() == table.ToLower() && fk.Columns.Count > 0 && fk.DeleteAction == ForeignKeyAction.NoAction)
                            {
                                res.Add(tablename.Name);

                                StringCollection column_my = new StringCollection();
                                StringCollection column_their = new StringCollection();

                                foreach (IndexedColumn ic in sqlTables[table, "dbo"].Indexes[fk.ReferencedKey].IndexedColumns)
                                {
                                    column_my.Add(ic.Name);
                                }
                                foreach (ForeignKeyColumn fkc in fk.Columns)
                                {
                                    column_their.Add(fkc.Name);
                                }
                                my.Add(column_my);
                                their.Add(column_their);
                            }
                        }
                }
                return res;
            }
        }

        /// <summary>
        /// Декодирует колонки таблицы в порядке переданного массива needcolumns
        /// </summary>
        /// <param name="UseBitArray">С битаррей или без</param>
        /// <param name="data">Исходный массив</param>
        /// <param name="columntypes">Экземпляры типов данных колонок таблицы</param>
        /// <param name="columnnames">Экземпляры имени колонок таблицы</param>
        /// <param name="needcolumns">Названия колонок которые следует вернуть, в нужном порядке</param>
        /// <returns>Возвращает конвертированные данные</returns>
        private static object[] DecodeOneLine(bool UseBitArray, byte[] data, string[] columntypes, string[] columnnames, string[] needcolumns)
        {
            // Decodes one change record: an optional null map, then one value per non-null column
            // in columnnames order, typed by the short names in columntypes. Every value must be
            // read to move through the stream, but only those named in needcolumns are kept, at
            // their needcolumns position. For example, columns {id,a,b} with needcolumns {b,id}
            // give {b's value, id's value}.
            MemoryStream ms = new MemoryStream(data);
            BitArray nulls = null;
            if (UseBitArray)
            {
                nulls = (BitArray)ReadObject(ms, DumperDataType.BitArray);
            }
            else
            {
                // Without a map every column is taken as present, as for remove records, which
                // hold only key values.
                nulls = new BitArray(columnnames.Length);
                nulls.SetAll(false);
            }

            object[] values = new object[needcolumns.Length];
            for (int cont = 0; cont < columnnames.Length; cont++)
            {
                if (!nulls[cont])
                {
                    object readobject = ReadObject(ms, columntypes[cont]);
                    int index = Array.IndexOf(needcolumns, columnnames[cont]);
                    // Columns not requested are read and discarded. Requested columns that were
                    // null stay null in the result.
                    if (index >= 0)
                    {
                        values[index] = readobject;
                    }
                }
            }

            ms.Close();
            return values;
        }
  
        /// <summary>
        /// Renders the bits as "1" and "0" characters, for example true, false, true gives "101".
        /// </summary>
        private static string BitArrToStr(BitArray b)
        { 
          string r = "";
          for (int rch = 0; rch < b.Length; rch++)
          {
            r += b[rch]?"1":"0";
          }
          return r;
        }

        /// <summary>
        /// Процедура очистки таблицы ChangesPart от ненужных строк, в первую очередь от всех коррекций вносимых после последней вставки
        /// вставленные строки заносит в общую таблицу KillingRows
        /// </summary>
        /// <param name="dt"></param>
        private static void CleanChangesPartTable(ref MyDataTable dt)
        {
            #region 1-ый этап занесение в KillingRows строки которые должны быть потерты

            // First pass, from the newest row back. A remove (code 3) deletes every earlier row
            // with the same KeyID, and an update (code 2) deletes earlier inserts and updates of
            // that key. Each deletion decrements cont so it still points at the same row after the
            // shift. For example, insert, update and remove of key 5 reduce to the remove alone.
            for (int cont = dt.Rows.Count - 1; cont >= 0; cont--)
            {
                if (dt.GCstring(cont, "OperationCode") == "3")
                {
                    for (int tcont2 = cont - 1; tcont2 >= 0; tcont2--)
                    {
                        if (dt.GC(tcont2, "KeyID").Equals(dt.GC(cont, "KeyID")))
                        {
                            dt.Rows[tcont2].Delete();
                            // AcceptChanges removes the deleted row from Rows at once, which the
                            // index arithmetic depends on.
                            dt.AcceptChanges();
                            cont--;
                        }
                    }
                }
                else if (dt.GCstring(cont, "OperationCode") == "2")
                {
                    for (int tcont2 = cont - 1; tcont2 >= 0; tcont2--)
                    {
                        // The (byte) cast requires OperationCode to be stored as a byte.
                        if (dt.GC(tcont2, "KeyID").Equals(dt.GC(cont, "KeyID")) && (byte)dt.GC(tcont2, "OperationCode") < 3)
                        {
                            dt.Rows[tcont2].Delete();
                            dt.AcceptChanges();
                            cont--;
                        }
                    }
                }
            }

            string temptablename = null;
            StringCollection childtables = null;
            // Second pass. For each row already in KillingRows, rows of dt whose foreign key
            // points at that killed row are moved to KillingRows too. Child tables are looked up
            // once per run of equal table names. dt is treated as one table, the one named in its
            // first row.
            for (int cont = 0; cont < KillingRows.Count; cont++)
            {
                if (temptablename != KillingRows[cont]["name"].ToString())
                {
                    childtables = GetChildTables(KillingRows[cont]["name"].ToString());
                    temptablename = KillingRows[cont]["name"].ToString();
                }
                // Nothing left to compare once dt has been emptied.
                if (dt.Rows.Count == 0)
                {
                    break;
                }

                // Applies only when dt's table is a cascade child of the killed row's table.
                if (childtables.Contains(dt.GC(0, "name").ToString()))
                {
                    string[] tablekeys = GetTableKeys(temptablename);
                    string[] keystypes = GetColumnTypesString(temptablename, tablekeys);
                    object[] values = null;
                    // A remove record holds only key values without a null map. Other records hold
                    // a null map and all columns. Either way only the parent's key columns are
                    // kept.
                    if ((byte)KillingRows[cont]["OperationCode"] == 3)
                    {
                        values = DecodeOneLine(false, (byte[])KillingRows[cont]["Data"], keystypes, tablekeys, tablekeys);
                    }
                    else
                    {
                        string[] columnnames;
                        string[] columntypes;
                        GetTableColumns(temptablename, out columnnames, out columntypes);
                        values = DecodeOneLine(true, (byte[])KillingRows[cont]["Data"], columntypes, columnnames, tablekeys);
                    }
                    if (dt.Rows.Count > 0)
                    {
                        string[] foreigntables = GetForeignTables(dt.GC(0, "name").ToString(), out Collection<StringCollection> MyFields, out Collection<StringCollection> ForeignFields);
                        string[] columnnames;
                        string[] columntypes;
                        GetTableColumns(dt.GC(0, "name").ToString(), out columnnames, out columntypes);

                        // Position of the killed row's table among dt's foreign keys, which
                        // selects the matching column lists.
                        int tableindex = Array.IndexOf(foreigntables, temptablename);

                        string[] InternalColls = new string[ForeignFields[tableindex].Count];
                        string[] ForeignKeys = new string[MyFields[tableindex].Count];

                        MyFields[tableindex].CopyTo(ForeignKeys, 0);
                        ForeignFields[tableindex].CopyTo(InternalColls, 0);

                        // Rows can be compared only if every referenced parent column belongs to
                        // the parent's primary key. Otherwise the whole second pass stops here.
                        bool canremove = true;
                        for (int cc = 0; cc < InternalColls.Length; cc++)
                        {
                            if (Array.IndexOf(tablekeys, InternalColls[cc]) == -1)
                            {
                                canremove = false;
                                break;
                            }
                        }
                        if (!canremove)
                            break;

                        string[] tablekeys2 = GetTableKeys(dt.GC(0, "name").ToString());
                        GetForeignTables(dt.GC(0, "name").ToString(), out Collection<StringCollection> Columns, out Collection<StringCollection> ReferencedColumns);

                        // Builds the column list for decoding the child's remove records: its
                        // primary key, then all its foreign-key columns. For example, key {id} and
                        // one foreign key {ParentID} give {id, ParentID}.
                        int fksize = 0;
                        for (int i = 0; i < Columns.Count; i++)
                        {
                            fksize += Columns[i].Count;
                        }
                        int k = tablekeys2.Length;
                        Array.Resize(ref tablekeys2, tablekeys2.Length + fksize);
                        fksize = k;

                        for (int i = 0; i < Columns.Count; ++i)
                        {
                            for (int j = 0; j < Columns[i].Count; j++)
                            {
                                tablekeys2[fksize++] = Columns[i][j];
                            }
                        }

                        string[] keystypes2 = GetColumnTypesString(dt.GC(0, "name").ToString(), tablekeys2);
                        // Newest first, so deleting a row does not shift the rows still to be
                        // visited.
                        for (int cont2 = dt.Rows.Count - 1; cont2 >= 0; cont2--)
                        {
                            object[] values2 = null;
                            if ((byte)dt.GC(cont2, "OperationCode") != 3)
                            {
                                values2 = DecodeOneLine(true, (byte[])dt.GC(cont2, "Data"), columntypes, columnnames, ForeignKeys);
                            }
                            else
                            {
                                values2 = DecodeOneLine(false, (byte[])dt.GC(cont2, "Data"), keystypes2, tablekeys2, ForeignKeys);
                            }
                            canremove = true;
                            // The child's foreign-key values, in ForeignKeys order, are compared
                            // with the parent's key values looked up by column name. A null on
                            // only one side, or unequal values, keeps the row.
                            for (int kcont = 0; kcont < InternalColls.Length; kcont++)
                            {
                                int index = Array.IndexOf(tablekeys, InternalColls[kcont]);
                                if ((values2[kcont] == null && values[index] != null) ||
                                    (values2[kcont] != null && values[index] == null))
                                {
                                    canremove = false;
                                    break;
                                }

                                if (!values2[kcont].Equals(values[index]))
                                {
                                    canremove = false;
                                    break;
                                }
                            }
                            if (canremove)
                            {
                                DateTime dt2 = DateTime.Now;
                                DateTime dt1 = DateTime.Now;
                                // The change-log entry is deleted from _Changes only when the
                                // parent and child changes fall on the same calendar day.
                                // Otherwise only the in-memory row is dropped.
                                if (KillingRows[cont]["Date"] != null && dt.GC(cont2, "Date") != null)
                                {
                                    dt2 = (DateTime)KillingRows[cont]["Date"];
                                    dt1 = (DateTime)dt.GC(cont2, "Date");
                                    if (dt2.Year == dt1.Year && dt2.Month == dt1.Month && dt2.Day == dt1.Day)
                                    {
                                        VDB.SQLExec("delete from _Changes" +
                                        " where TableID ='" + dt.GC(cont2, "TableID").ToString() +
                                        "' and day(Date)='" + ((DateTime)dt.GC(cont2, "Date")).Day + "'" +
                                        " and month(Date)='" + ((DateTime)dt.GC(cont2, "Date")).Month + "'" +
                                        " and KeyID='" + dt.GC(cont2, "KeyID") +
                                        "' and OperationCode='" + dt.GC(cont2, "OperationCode") + "'");
                                    }
                                }
                                // A detached copy goes to KillingRows because the original row is
                                // deleted next.
                                DataRow dr = dt.NewRow();
                                dr.ItemArray = (object[])dt.Rows[cont2].ItemArray.Clone();
                                KillingRows.Add(dr);
                                dt.Rows[cont2].Delete();
                                dt.AcceptChanges();
                            }
                        }
                    }
                }
            }

            // Every remaining remove in dt is added to KillingRows, so later groups can cascade
            // from it. These rows stay in dt and are still exported.
            for (int cont = dt.Rows.Count - 1; cont >= 0; cont--)
                if (dt.GCstring(cont, "OperationCode") == "3")
                {
                    KillingRows.Add(dt.Rows[cont]);
                }

            #endregion
        }

        /// <summary>
        /// Сохраняет содержимое подготовленной для шаблона таблице в поток gzip
        /// </summary>
        /// <param name="gzip">Поток, в который сохранять данные</param>
        /// <param name="dt">Таблица с данными</param>
        private static void SaveChangesDataTable(Stream gzip, MyDataTable dt, DumpOperations TableChangeOperation)
        {
            // Writes the cleaned change rows of one group to gzip: the table-change command and
            // name, for an explicit change the joined null maps of all insert and update rows, a
            // schema block, then a command byte and the raw data of each row. Each written row is
            // then marked as posted in _Changes.
            if (dt != null)
            {
                CleanChangesPartTable(ref dt);
                #region 2-ой этап закодирование резуьтирующей таблицы в поток

                // Joins the null maps of each row in row order into the one map the reader walks
                // with its running ParamNumber. For example, rows with maps 101 and 00 give 10100.
                BitArray barr = new BitArray(0);
                for (int cont = 0; cont < dt.Rows.Count; cont++)
                {
                    if (dt.Rows[cont]["OperationCode"].ToString() == "1" || dt.Rows[cont]["OperationCode"].ToString() == "2")
                    {
                        MemoryStream ms = new MemoryStream((byte[])dt.Rows[cont]["Data"]);
                        int bytesread = 0;
                        BitArray nulls = (BitArray)ReadObject(ms, DumperDataType.BitArray, out  bytesread);
                        bool[] np = new bool[barr.Length + nulls.Length];
                        barr.CopyTo(np, 0);
                        nulls.CopyTo(np, barr.Length);
                        barr = new BitArray(np);
                        ms.Close();
                    }
                }
                string name = null;
                // An empty group after cleaning writes nothing at all.
                if (dt.Rows.Count > 0)
                {
                    if (!String.IsNullOrEmpty(dt.GCstring(0, "name")))
                        name = dt.GCstring(0, "name");
                }
                else
                    return;

                WriteObject(gzip, (Byte)TableChangeOperation, true);
                WriteObject(gzip, name, true);

                //если начало таблицы
                if (TableChangeOperation == DumpOperations.TableChangeExplicit)
                    WriteObject(gzip, barr, true);

                // One statistics element per table started, and the row counters below update the
                // last one.
                LastDumpStatistics.Add(new DumpStatisticElement(name));
                //Записываем информацию о схеме таблицы
                WriteObject(gzip,(Byte)DumpOperations.TableSchema, true);
                WriteObject(gzip, GetWritableSchema(name), true);
                for (int cont = 0; cont < dt.Rows.Count; cont++)
                {
                    // When the table name changes inside dt, an implicit change is written,
                    // without a new schema block.
                    if (dt.GC(cont, "name").ToString() != name)
                    {
                        WriteObject(gzip, (Byte)DumpOperations.TableChangeImplicit, true);
                        name = dt.GC(cont, "name").ToString();
                        WriteObject(gzip, name, true);
                        LastDumpStatistics.Add(new DumpStatisticElement(name));
                    }
                    MemoryStream ms = new MemoryStream((byte[])dt.Rows[cont]["Data"]);
                    int bytesread = 0;
                    BitArray nulls;
                    // Insert and update data begin with their null map, and bytesread is set to
                    // its length. For removes, the size of the re-encoded key values is measured
                    // with WriteObject on Stream.Null without writing, and bytesread becomes
                    // DataLength minus that size. Either way exactly the value bytes are copied
                    // next.
                    if ((byte)dt.Rows[cont]["OperationCode"] < (byte)DumpOperations.RemoveData)
                    {
                        nulls = (BitArray)ReadObject(ms, DumperDataType.BitArray, out bytesread);
                    }
                    else
                    {
                        string[] tablekeys = GetTableKeys(name);
                        string[] keystypes = GetColumnTypesString(name, tablekeys);
                        object[] values = DecodeOneLine(false, (byte[])dt.Rows[cont]["Data"], keystypes, tablekeys, tablekeys);
                        int wBytes = 0;
                        for (int cont2 = 0; cont2 < values.Length; cont2++)
                        {
                            wBytes += WriteObject(Stream.Null, values[cont2], false);
                        }
                        bytesread = (int)dt.Rows[cont]["DataLength"] - wBytes;
                    }

                    WriteObject(gzip, (Byte)dt.Rows[cont]["OperationCode"], true);

                    // For example, DataLength 20 with a 6-byte map copies 14 bytes. ms is just
                    // after the map for inserts and updates and at 0 for removes.
                    byte[] data = new byte[(int)dt.Rows[cont]["DataLength"] - bytesread];
                    bytesread = ms.Read(data, 0, (int)dt.Rows[cont]["DataLength"] - bytesread);
                    gzip.Write(data, 0, bytesread);
                    ms.Close();
                    // Counters follow the operation code of each written row.
                    switch ((byte)dt.Rows[cont]["OperationCode"])
                    {
                        case (byte)DumpOperations.InsertData:
                            LastDumpStatistics[LastDumpStatistics.Count - 1].Inserted++;
                            break;
                        case (byte)DumpOperations.UpdateData:
                            LastDumpStatistics[LastDumpStatistics.Count - 1].Updated++;
                            break;
                        case (byte)DumpOperations.RemoveData:
                            LastDumpStatistics[LastDumpStatistics.Count - 1].Removed++;
                            break;
                    }
                    //Пометка запись как занесенную в общую таблицу
                    VDB.SQLExec("update _Changes set DatePost=getdate()" +
                    " where TableID ='" + dt.GC(cont, "TableID").ToString() +
                    "' and day(Date)='" + ((DateTime)dt.GC(cont, "Date")).Day + "'" +
                    " and month(Date)='" + ((DateTime)dt.GC(cont, "Date")).Month + "'" +
                    " and KeyID='" + dt.GC(cont, "KeyID") +
                    "' and OperationCode='" + dt.GC(cont, "OperationCode") + "'");
                }
                #endregion 
            }
        }

        /// <summary>
        /// Возвращает коллекцию объектов, описывающих таблицы
        /// </summary>
        /// <returns>Возвращает коллекцию объектов, описывающих таблицы</returns>
        private static Collection<TableDescriptor> GetTablesDescriptors()
        {
            // Builds one descriptor per name in _SortedTableNames, keeping that order, from a
            // single query. For each table it returns the total page size of the table and its
            // indexes, plus the caption, dump type and table type stored in _ExtendedProperties.
            // Names with no row in the result are skipped.
            string[] AllTableNames = _SortedTableNames;

            Collection<TableDescriptor> TableDescriptors = new Collection<TableDescriptor>();

            MyDataTable extendedPropery;
            extendedPropery = VDB.SQLExec("            SELECT\tm.name AS [Name], \n\t\t(SELECT coalesce(SUM(s.pgsize), 0) FROM dbstat s WHERE s.name = m.name OR s.name IN (SELECT x.name FROM sqlite_master x WHERE x.type = 'index' AND x.tbl_name = m.name)) as Size,\n\t\t(SELECT p.Value FROM _ExtendedProperties p WHERE p.TableName = m.name AND p.Name = 'Caption') as Caption,\n\t\t(SELECT p.Value FROM _ExtendedProperties p WHERE p.TableName = m.name AND p.Name = 'DumpType') as DumpType,\n\t\t(SELECT p.Value FROM _ExtendedProperties p WHERE p.TableName = m.name AND p.Name = 'TableType') as TableType\n\tFROM\tsqlite_master m\n\tWHERE\tm.type = 'table' AND m.name NOT LIKE 'sqlite%'\n");

            foreach (string rcont in AllTableNames)
            {
                TableDescriptor td = new TableDescriptor();
                DataRow[] dr = extendedPropery.Select("Name = '" + rcont + "'");
                if (dr.Length == 0)
                    continue;
                DataRow temp = dr[0];
                td.TableName = rcont;
                // Table-type letters D, L, G and S. A missing or unknown letter counts as Data.
                switch (temp["TableType"].ToString())
                {
                    default:
                    case "D":
                        td.TableType = TypeOfTables.Data; 
                        break;
                    case "L":
                        td.TableType = TypeOfTables.Local;
                        break;
                    case "G":
                        td.TableType = TypeOfTables.Global;
                        break;
                    case "S":
                        td.TableType = TypeOfTables.System;
                        break;
                }

                // A name starting with '_', or one that does not change when upper-cased, is a
                // system table whatever its stored type. Both "_Changes" and "ABC" become System.
                if (rcont[0] == '_') 
                    td.TableType = TypeOfTables.System;

                if (rcont.ToUpper() == rcont)
                    td.TableType = TypeOfTables.System;

                td.Caption = temp["Caption"].ToString();
                // Both "F" and "C" map to Full here, and anything else, including a missing value,
                // gives None.
                switch (temp["DumpType"].ToString())
                {
                    case "F":
                        td.DumpType = DumpType.Full;
                        break;
                    case "C":
                        td.DumpType = DumpType.Full;
                        break;
                    default:
                    case "N":
                        td.DumpType = DumpType.None;
                        break;
                }

                // Size is the summed page size in bytes. coalesce turns it into 0 for a table
                // without pages.
                td.TableSize = long.Parse(temp["Size"].ToString());
                TableDescriptors.Add(td);
            }
            return TableDescriptors;
        }

        /// <summary>
        /// With null, recomputes every descriptor's size on a thread-pool thread and returns at
        /// once, ignoring any error. With a name, it refreshes that table's metadata and size on
        /// the calling thread.
        /// </summary>
        public static void RefreshTableSizes(string TableName)
        { 
          if (TableName == null)
          { 
            System.Threading.ThreadPool.QueueUserWorkItem(delegate { 
                // Locks on the interned string "RS", so full refreshes run one at a time.
                lock ("RS")
                {
                    try
                    {
                        foreach (TableDescriptor td in SortedTableNames)
                        {
                            td.TableSize = GetTableSize(td.TableName);
                        }
                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
            });
            return;
          }
          // GetTableDescriptor may wait for initialization before it answers.
          TableDescriptor td2 = GetTableDescriptor(TableName);
          if (td2 != null)
          { 
            lock (lockSqlServer)
            {
            // Refreshing the SMO table first makes GetTableSize read current space figures.
            sqlTables[TableName, "dbo"].Refresh();
            }
            td2.TableSize = GetTableSize(td2.TableName);
          }           
        }

        /// <summary>
        /// Возвращает экземпляр TableDescriptor с катологом типа таблицы, таким как название таблицы и ее размер
        /// </summary>
        /// <param name="TableName">Название таблицы</param>
        /// <returns>Возвращает описание запрашиваемой таблицы</returns>
        public static TableDescriptor GetTableDescriptor(string TableName)
        {
            // Busy-waits, pumping the message loop with DoEvents, until the dumper is ready or
            // broken. Reading IsReady can itself start initialization, and other UI events can run
            // during the wait.
            while (!IsReady && !IsBroken)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            // Returns the descriptor whose name matches without regard to case, or null when the
            // dumper is broken or the name is not found.
            if (!IsBroken)
                foreach (TableDescriptor td in SortedTableNames)
                {
                    if (td.TableName.ToLower() == TableName.ToLower())
                    {
                        return td;
                    }
                }
            return null;
        }
        #endregion Functions
        
        #region AbortOperation
        /// <summary>
        /// Shared cancellation flag. Both import loops check it after reading each command byte.
        /// </summary>
        private static bool m_Termination = false;

        //Процедура Отмены
        public static void AbortCurrentOperation()
        {
            // Sets the flag, then disconnects and reconnects the shared connection. The flag stays
            // set until MarkNewOperation or the next BuildImportElements clears it.
            m_Termination = true;
            sqlServer.ConnectionContext.Disconnect();
            sqlServer.ConnectionContext.Connect();
        }

        public static void MarkNewOperation()
        {
            // Must be called before a new ImportData after an abort, since ImportData itself never
            // clears the flag.
            m_Termination = false;
        }

        public static void CommitOperation()
        {
        }

        /// <summary>
        /// Возвращает событие начапо операции(операция отменилась или нет)
        /// </summary>
        /// <returns>Возвращает событие начапо операции(операция отменилась или нет)</returns>
        public static bool IsAborted()
        {
            return m_Termination;
        }

        /// <summary>
        /// Подставляет значения параметров (@имя) в текст запроса: в SQLite нет declare/set
        /// </summary>
        public static string GetCommandLine(string Template, Hashtable Params)
        {
            // Replaces each @name token that is a key of Params with VDB.GetString of its value,
            // and leaves unknown tokens unchanged. Keys include the '@', so {"@id": 5} turns "id =
            // @id" into "id = " followed by GetString(5). Tokens are matched whole, so @id never
            // touches @idx.
            return System.Text.RegularExpressions.Regex.Replace(Template, @"@\w+",
                m => Params.ContainsKey(m.Value) ? VDB.GetString(Params[m.Value]) : m.Value);
        }        
        #endregion AbortOperation

        #region import

        /// <summary>
        /// Импорт данных из переданного потока
        /// </summary>
        /// <param name="InStream">Источник инфрмации для импортирования</param>
        /// <param name="CountCallBackFunc">Call Back реализующий отображение количества импортируемых данных</param>
        /// <param name="CountingOnly">True - если только нужно посчитать количество импортируемых строк, False - импорт в базу данных</param>
        /// <param name="bReadHeader">Если True - выполнить чтение Dump-Header-а, иначе пропустить</param>
        /// <param name="TagObject">Приложенный к процедуре импорта объект, с которым можно работать в DataBeforeImport и DataAfterImport</param>
        /// <returns>Возвращает количество прочитанных блоков или -1 при ошибке</returns>
        public static int ImportData(Stream InStream, DBOperationCallBack CountCallBackFunc, bool CountingOnly, InputStreamRestarterDelegate restartFunction, bool bReadHeader, object TagObject)
        {

            Stream gzip = InStream;
            bool HadErrors = false;
            int localdbinserts = 0;

            // With a progress callback, the stream is first read in counting mode to get the total
            // number of blocks. restartFunction must then supply a fresh stream, because the
            // counting pass has consumed the original.
            int ttt = 1;
            if (CountCallBackFunc != null && !CountingOnly)
            {
                ttt = ImportData(InStream, null, true, null, true, TagObject);
                if (restartFunction != null)
                    gzip = restartFunction(gzip);
            }

            // handle holds the total number of blocks and the number done, and it is passed to the
            // callback after each command.
            int[] handle = new int[2] { ttt, 0 };
            DumpHeader DH = new DumpHeader();

            if (bReadHeader)
                DH = ReadHeader(gzip);
            else
                DH = LastHeader;

            // Proceeds when the header was read successfully or header reading was skipped.
            if (!String.IsNullOrEmpty(DH.Prinad) || !bReadHeader)
            {
                string TableName = null;

                int ParamNumber = 0;
                object[] ReadValues = null;
                // Statistics describe this import only.
                LastDumpStatistics.Clear();

                bool term = false;
                Hashtable cmd = new Hashtable();

                #region ProcessingVarriables

                string CommandText = "";
                string sqlinsert = null;
                string sqlremove = null;

                string[] columnnames = null;
                string[] columntypes = null;
                string[] TableKeys = null;
                Type[] KeyDataType = null;
                string[] ReadColumnNames = null;
                string[] ReadColumnTypes = null;
                string[] ReadKeyNames = null;
                Type[] ReadKeyDataType = null;
                string[] indexesSelect = null;
                string[] indexesUpdate = null;
                string[] indexesRemove = null;
                Hashtable indexTranslations = new Hashtable();
                Collection<string[]> indexes = null;
                BitArray nulls = null;

                bool BlockInput = false;
                bool SchemaIsKnown = true;
                #endregion ProcessingVarriables

                bool Error = false;
                try
                {
                    while (!term)
                    {
                        // The command byte is read before the termination check, so an abort takes
                        // effect at the next command.
                        byte command = (byte)ReadObject(gzip, DumperDataType.Byte);
                        if (m_Termination)
                        {
                            term = true;
                            HadErrors = true;
                            break;
                        }
                        // Counts every command, including table changes, schema blocks and EOF, so
                        // the result and the progress count blocks, not rows.
                        localdbinserts++;

                        string setvalues = null;
                        string strcolumnnames = null;
                        string values = null;
                        string keystring = null;
                        string KeyList = null;

                        switch (command)
                        {
                            #region CHANGE
                            case (byte)DumpOperations.TableChangeExplicit:
                            case (byte)DumpOperations.TableChangeImplicit:
                                cmd.Clear();
                                TableName = ReadObject(gzip, DumperDataType.String).ToString();
                                LastDumpStatistics.Add(new DumpStatisticElement(TableName));
                                // An unknown table is still parsed to keep the stream aligned.
                                // Unless a schema block arrives first, its next insert, update or
                                // remove ends the import as failed.
                                if (!sqlTables.Contains(TableName, "dbo"))
                                {
                                    BlockInput = true;
                                    SchemaIsKnown = false;
                                }
                                else
                                {
                                    BlockInput = false;
                                    SchemaIsKnown = true;
                                    GetTableColumns(TableName, out columnnames, out columntypes);
                                    TableKeys = GetTableKeys(TableName);
                                    // A table without a primary key uses all its columns as the
                                    // key, and the statistics note it.
                                    if (TableKeys.Length == 0)
                                    {
                                        TableKeys = (string[])(columnnames.Clone());
                                        LastDumpStatistics[LastDumpStatistics.Count - 1].ErrorsText += "Таблица не имеет ключей!\n";
                                    }
                                    KeyDataType = GetColumnTypes(TableName, TableKeys);

                                    ReadColumnNames = columnnames;
                                    ReadColumnTypes = columntypes;
                                    ReadKeyNames = TableKeys;
                                    ReadKeyDataType = KeyDataType;
                                    ReadValues = new object[ReadColumnNames.Length];

                                    #region ParamMiss

                                    // For columns id, a and b this gives strcolumnnames "id,a,b",
                                    // values "@id,@a,@b" and setvalues "a = @a,b = @b", since id
                                    // is never updated. A trailing comma left when id is last is
                                    // trimmed below.
                                    for (int cont = 0; cont < columnnames.Length; cont++)
                                    {
                                        strcolumnnames += columnnames[cont];
                                        values = values + "@" + columnnames[cont];
                                        if (cont != columnnames.Length - 1)
                                        {
                                            strcolumnnames += ",";
                                            values += ",";
                                        }
                                        if (columnnames[cont] != "id")
                                        {
                                            setvalues = setvalues + columnnames[cont] + " = @" + columnnames[cont];
                                            if (cont != columnnames.Length - 1)
                                            {
                                                setvalues += ",";
                                            }
                                        }
                                    }
                                    // For keys k1 and k2: keystring "k1 = @k1 and k2 = @k2" and
                                    // KeyList "k1,k2".
                                    for (int cont = 0; cont < TableKeys.Length; cont++)
                                    {
                                        keystring = keystring + TableKeys[cont] + " = @" + TableKeys[cont];
                                        if (cont != TableKeys.Length - 1) keystring += " and ";
                                        KeyList = KeyList + "," + TableKeys[cont];
                                    }
                                    if (KeyList.Length > 0) KeyList = KeyList.Substring(1);                                    
                                    KeyDataType = GetColumnTypes(TableName, TableKeys);
                                    if (setvalues.EndsWith(",")) setvalues = setvalues.Substring(0, setvalues.Length - 1);
                                    #endregion ParamMiss

                                    // An upsert in two statements: update the row matched by its
                                    // key, then insert only if no row with that key exists.
                                    sqlinsert = @"update " + TableName + " Set " + setvalues + " Where " + keystring + ";\n" +
                                        "insert into " + TableName + " (" + strcolumnnames + ") select " + values + " where not exists(select * from " + TableName + " where " + keystring + ")";

                                    #region commands
                                    sqlremove = @"delete from " + TableName + " where " + keystring;

                                    // Unique-index lookups are prepared only for tables with an id
                                    // column, to map incoming ids to existing local rows.
                                    if (Array.IndexOf(ReadColumnNames, "id") >= 0)
                                        indexes = GetTableIndexes(TableName);
                                    else
                                        indexes = new Collection<string[]>();

                                    indexesSelect = new string[indexes.Count];
                                    indexesUpdate = new string[indexes.Count];
                                    indexesRemove = new string[indexes.Count];
                                    for (int cont = 0; cont < indexes.Count; cont++)
                                    {
                                        string keystring2 = "";
                                        for (int cont2 = 0; cont2 < indexes[cont].Length; cont2++)
                                        {
                                            keystring2 = keystring2 + " and " + indexes[cont][cont2] + " = @" + indexes[cont][cont2];
                                        }
                                        // For an index on (code, region) the statement is "select
                                        // KeyList from T where code = @code and region = @region".
                                        if (keystring2.StartsWith(" and ")) keystring2 = keystring2.Substring(5);
                                        indexesSelect[cont] = "select " + KeyList + " from " + TableName + " where " + keystring2;
                                        indexesUpdate[cont] = "update " + TableName + " Set " + setvalues + " where " + keystring2;
                                        indexesRemove[cont] = "delete from " + TableName + " where " + keystring2;
                                    }
                                    #endregion commands
                                }
                                // Only an explicit change carries a null map and restarts the map
                                // position.
                                if (command == (byte)DumpOperations.TableChangeExplicit)
                                {
                                    nulls = (BitArray)ReadObject(gzip, DumperDataType.BitArray);
                                    ParamNumber = 0;
                                }
                                // Counting mode blocks all writes while still decoding every
                                // value, so the block count stays right.
                                BlockInput = BlockInput || CountingOnly;
                                break;

                            case (byte)DumpOperations.InsertData:
                            case (byte)DumpOperations.UpdateData:
                                if (SchemaIsKnown)
                                {
                                    // An update counts as Updated instead of Inserted: Inserted is
                                    // decremented here and incremented again after the block.
                                    if (command == (byte)DumpOperations.UpdateData)
                                    {
                                        LastDumpStatistics[LastDumpStatistics.Count - 1].Updated++;
                                        LastDumpStatistics[LastDumpStatistics.Count - 1].Inserted--;
                                    }

                                    cmd.Clear();
                                    for (int cont = 0; cont < ReadColumnNames.Length; cont++)
                                    {
                                        // nulls holds one bit per column of every row, and
                                        // ParamNumber walks it across rows.
                                        if (!nulls[ParamNumber])//Значение не равно NULL
                                        {
                                            // Type.GetType turns the full name "System.Int32" into
                                            // the short name "Int32", which ReadObject maps to a
                                            // DumperDataType.
                                            object tempobject = ReadObject(gzip, Type.GetType(ReadColumnTypes[cont]).Name);
                                            ReadValues[cont] = tempobject;
                                            cmd.Add("@" + ReadColumnNames[cont], tempobject);
                                        }
                                        else
                                            cmd.Add("@" + ReadColumnNames[cont], null);
                                        ParamNumber++;
                                    }
                                    CommandText = sqlinsert;
                                    #region limit query behavior
                                    try
                                    {
                                        if (!BlockInput)
                                        {
                                            if (GotDataForInserting != null)
                                            {
                                                GotDataForInserting((new DataBeforeImportArguments(TableName, (DumpOperations)command, CommandText, cmd, TagObject)));
                                            }
                                            // For each table whose ids were translated, a
                                            // single-column foreign key of this table that points
                                            // at that table's id index gets its value replaced by
                                            // the local id. For example, an incoming ParentID 7
                                            // mapped to 42 becomes 42. Only the first matching key
                                            // per translated table is rewritten.
                                            foreach (DictionaryEntry de in indexTranslations)
                                            {
                                                for (int cont = 0; cont < sqlTables[TableName, "dbo"].ForeignKeys.Count; cont++)
                                                {
                                                    if (de.Key.ToString().ToLower() == sqlTables[TableName, "dbo"].ForeignKeys[cont].ReferencedTable.ToLower())
                                                        if (sqlTables[sqlTables[TableName, "dbo"].ForeignKeys[cont].ReferencedTable, "dbo"].Indexes[sqlTables[TableName, "dbo"].ForeignKeys[cont].ReferencedKey].IndexedColumns.Contains("id"))
                                                            if (sqlTables[sqlTables[TableName, "dbo"].ForeignKeys[cont].ReferencedTable, "dbo"].Indexes[sqlTables[TableName, "dbo"].ForeignKeys[cont].ReferencedKey].IndexedColumns.Count == 1)
                                                                if (cmd["@" + sqlTables[TableName, "dbo"].ForeignKeys[cont].Columns[0].Name] != null)
                                                                    if ((de.Value as Hashtable).ContainsKey(cmd["@" + sqlTables[TableName, "dbo"].ForeignKeys[cont].Columns[0].Name]))
                                                                    {
                                                                        cmd["@" + sqlTables[TableName, "dbo"].ForeignKeys[cont].Columns[0].Name] = (de.Value as Hashtable)[cmd["@" + sqlTables[TableName, "dbo"].ForeignKeys[cont].Columns[0].Name]];
                                                                        break;
                                                                    }
                                                }
                                            }
                                            string OrigCommand = CommandText;
                                            bool needChange = false;
                                            // Tries each unique index in turn. When a row with the
                                            // same unique values already exists, its key is
                                            // recorded as the translation of the incoming @id, and
                                            // the command becomes that index's update, so the
                                            // existing row is updated instead of inserted.
                                            for (int j = 0; j < indexesSelect.Length; j++)
                                            {
                                                bool again = false;
                                                bool breakIndex = false;
                                                OrigCommand = indexesSelect[j];
                                                do
                                                {
                                                    again = false;
                                                    object innerId = null;
                                                    SqlException ex2 = null;
                                                    try
                                                    {
                                                        lock (lockSqlServer)
                                                        {
                                                            innerId = sqlServer.ConnectionContext.ExecuteScalar(GetCommandLine(OrigCommand, cmd));
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // A failed lookup marks the loop for a possible
                                                        // retry and keeps the inner exception for
                                                        // inspection.
                                                        again = true;
                                                        ex2 = ex.InnerException as SqlException;
                                                    }
                                                    if (innerId != null)
                                                    {
                                                        if (!indexTranslations.ContainsKey(TableName))
                                                            indexTranslations.Add(TableName, new Hashtable());
                                                        if (!(indexTranslations[TableName] as Hashtable).ContainsKey(cmd["@id"]))
                                                            (indexTranslations[TableName] as Hashtable).Add(cmd["@id"], innerId);
                                                        OrigCommand = indexesUpdate[j];
                                                        needChange = true;
                                                        breakIndex = true;
                                                        break;// updating
                                                    }

                                                    if (again)
                                                    {
                                                        // If the message contains "Must decl", the text from
                                                        // the first '@' minus its last two characters is
                                                        // added as a null parameter and the lookup runs
                                                        // again.
                                                        if (ex2.Message.Contains("Must decl"))
                                                        {
                                                            string variableName = ex2.Message;
                                                            variableName = variableName.Substring(variableName.IndexOf("@"));
                                                            variableName = variableName.Substring(0, variableName.Length - 2);
                                                            cmd.Add(variableName, null);
                                                        }
                                                        else if (ex2.Message.Contains("Invalid column name"))
                                                        {
                                                            // Any other failure abandons this index and moves on
                                                            // to the next one.
                                                            OrigCommand = CommandText;
                                                            break;
                                                        }
                                                        else
                                                            break;
                                                    }
                                                } //at this point again could get true value just in previous catch
                                                while (again);
                                                if (breakIndex)
                                                    break;
                                            }
                                            // Without a matching index, the upsert built for the
                                            // table is used.
                                            if (needChange)
                                                CommandText = OrigCommand;

                                            DataBeforeImportArguments eBI = new DataBeforeImportArguments(TableName, (DumpOperations)command, CommandText, cmd, TagObject);

                                            if (BeforeItemInserted != null)
                                            {
                                                BeforeItemInserted(eBI);
                                            }

                                            // BeforeItemInserted can skip a single row by setting
                                            // Cancel.
                                            if (!eBI.Cancel)
                                            {
                                                lock (lockSqlServer)
                                                {
                                                    sqlServer.ConnectionContext.ExecuteScalar(GetCommandLine(CommandText, cmd));
                                                }

                                                if (AfterItemInserted != null)
                                                {
                                                    AfterItemInserted(TableName, CommandText, cmd, TagObject);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // Failed rows are counted as errors. The decrement of
                                        // Inserted offsets the unconditional increment that
                                        // follows, so a failed insert leaves Inserted unchanged
                                        // and adds one InsertError.
                                        if (command == 1)
                                        {
                                            LastDumpStatistics[LastDumpStatistics.Count - 1].Inserted--;
                                            LastDumpStatistics[LastDumpStatistics.Count - 1].InsertErrors++;
                                        }
                                        else
                                        {
                                            LastDumpStatistics[LastDumpStatistics.Count - 1].Inserted--;
                                            LastDumpStatistics[LastDumpStatistics.Count - 1].Updated--;
                                            LastDumpStatistics[LastDumpStatistics.Count - 1].UpdateErrors++;
                                        }
                                    }
                                    #endregion limit query behavior
                                    LastDumpStatistics[LastDumpStatistics.Count - 1].Inserted++;
                                }
                                else
                                {
                                    // A row for a table without a known schema cannot be decoded,
                                    // so the import stops as failed.
                                    HadErrors = true;
                                    term = true;
                                }
                                break;
                            #endregion

                            #region REMOVE

                            // Remove records hold only key values, read in the stream's key order
                            // and types.
                            case (byte)DumpOperations.RemoveData:
                                if (SchemaIsKnown)
                                {
                                    cmd.Clear();
                                    for (int cont = 0; cont < ReadKeyNames.Length; cont++)
                                    {
                                        object tempobject = ReadObject(gzip, ReadKeyDataType[cont].Name);
                                        cmd["@" + ReadKeyNames[cont]] = tempobject;
                                        ReadValues[cont] = tempobject;
                                    }
                                    CommandText = sqlremove;

                                    #region
                                    try
                                    {
                                        if (!BlockInput)
                                        {
                                            DataBeforeImportArguments eBI = new DataBeforeImportArguments(TableName, (DumpOperations)command, CommandText, cmd, TagObject);

                                            if (BeforeItemInserted != null)
                                            {
                                                BeforeItemInserted(eBI);
                                            }

                                            if (!eBI.Cancel)
                                            {
                                                lock (lockSqlServer)
                                                {
                                                    sqlServer.ConnectionContext.ExecuteScalar(GetCommandLine(CommandText, cmd));
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // Same offset pattern: a failed remove leaves Removed
                                        // unchanged and adds one RemoveError.
                                        LastDumpStatistics[LastDumpStatistics.Count - 1].Removed--;
                                        LastDumpStatistics[LastDumpStatistics.Count - 1].RemoveErrors++;
                                    }
                                    #endregion
                                    LastDumpStatistics[LastDumpStatistics.Count - 1].Removed++;
                                }
                                else
                                {
                                    term = true;
                                    HadErrors = true;
                                    // Also calls AbortCurrentOperation. The termination flag stays
                                    // set, so later ImportData calls stop at their first command
                                    // until MarkNewOperation runs.
                                    AbortCurrentOperation();
                                }
                                break;
                            #endregion

                            #region schema
                            // A schema block "name|Type|…", with '@' before key columns, replaces
                            // the stream layout. When the local table is known, the local column
                            // and key lists are narrowed to the names both sides share. Otherwise
                            // the stream's layout is adopted.
                            case (byte)DumpOperations.TableSchema:

                                string schema = (string)ReadObject(gzip, DumperDataType.String);
                                string[] splitted = schema.Split('|');
                                string[] columns = new string[splitted.Length / 2];
                                string[] types = new string[splitted.Length / 2];
                                string[] keys = new string[0];
                                Type[] keytypes = new Type[0];

                                for (int cont = 0; cont < splitted.Length; cont += 2)
                                {
                                    columns[cont / 2] = splitted[cont];
                                    // Types come back as full names: "Int32" becomes
                                    // "System.Int32".
                                    types[cont / 2] = "System." + splitted[cont + 1];
                                    if (columns[cont / 2][0] == '@')
                                    {
                                        columns[cont / 2] = columns[cont / 2].Substring(1);
                                        //узнали что выбранная колонка - ключ
                                        Array.Resize(ref keys, keys.Length + 1);
                                        keys[keys.Length - 1] = columns[cont / 2];
                                        Array.Resize(ref keytypes, keytypes.Length + 1);
                                        keytypes[keytypes.Length - 1] = Type.GetType(types[cont / 2]);
                                    }
                                }
                                ReadColumnNames = columns;
                                ReadColumnTypes = types;
                                ReadKeyNames = keys;
                                ReadKeyDataType = keytypes;
                                ReadValues = new object[ReadColumnNames.Length];

                                //matching keys

                                if (SchemaIsKnown)
                                {
                                    // Keeps only the columns present on both sides. The order and
                                    // types follow the shorter list, and with equal lengths the
                                    // local list.
                                    if (columnnames.Length > columns.Length)
                                    {
                                        columnnames = CrossArray(columnnames, columns, ref types);
                                        columntypes = types;
                                    }
                                    else
                                    {
                                        columnnames = CrossArray(columns, columnnames, ref columntypes);
                                    }

                                    // Keys are narrowed the same way, so the upsert matches only
                                    // on keys present on both sides.
                                    if (TableKeys.Length > keys.Length)
                                    {
                                        TableKeys = CrossArray(TableKeys, keys, ref keytypes);
                                        KeyDataType = keytypes;
                                    }
                                    else
                                    {
                                        TableKeys = CrossArray(keys, TableKeys, ref KeyDataType);
                                    }
                                }
                                else
                                {
                                    columnnames = columns;
                                    columntypes = types;
                                    TableKeys = keys;
                                    KeyDataType = keytypes;
                                    SchemaIsKnown = true;
                                }

                                // The SQL fragments were reset at the top of this loop pass, so
                                // they are rebuilt from scratch for the new layout.
                                cmd.Clear();

                                for (int cont = 0; cont < columnnames.Length; cont++)
                                {
                                    strcolumnnames += columnnames[cont];
                                    values = values + "@" + columnnames[cont];
                                    if (cont != columnnames.Length - 1)
                                    {
                                        strcolumnnames += ",";
                                        values += ",";
                                    }
                                    if (columnnames[cont] != "id")
                                    {
                                        setvalues = setvalues + columnnames[cont] + " = @" + columnnames[cont];
                                        if (cont != columnnames.Length - 1)
                                        {
                                            setvalues += ",";
                                        }
                                    }
                                }
                                // KeyList is reset here, and keystring starts empty for this
                                // command.
                                KeyList = null;
                                for (int cont = 0; cont < TableKeys.Length; cont++)
                                {
                                    keystring = keystring + TableKeys[cont] + " = @" + TableKeys[cont];
                                    if (cont != TableKeys.Length - 1) keystring += " and ";
                                    KeyList = KeyList + "," + TableKeys[cont];
                                }
                                if (KeyList.Length > 0) KeyList = KeyList.Substring(1);

                                // Local key types are used when the table exists, so parameter
                                // types match the target columns.
                                if (sqlTables.Contains(TableName, "dbo"))
                                    KeyDataType = GetColumnTypes(TableName, TableKeys);
                                if (setvalues.EndsWith(",")) setvalues = setvalues.Substring(0, setvalues.Length - 1);

                                sqlinsert = @"update " + TableName + " Set " + setvalues + " Where " + keystring + ";\n" +
                                    "insert into " + TableName + " (" + strcolumnnames + ") select " + values + " where not exists(select * from " + TableName + " where " + keystring + ")";
                                sqlremove = @"delete from " + TableName + " where " + keystring;

                                if (Array.IndexOf(ReadColumnNames, "id") >= 0)
                                    indexes = GetTableIndexes(TableName);
                                else
                                    indexes = new Collection<string[]>();

                                indexesSelect = new string[indexes.Count];
                                indexesUpdate = new string[indexes.Count];
                                indexesRemove = new string[indexes.Count];
                                for (int cont = 0; cont < indexes.Count; cont++)
                                {
                                    string keystring2 = "";
                                    for (int cont2 = 0; cont2 < indexes[cont].Length; cont2++)
                                    {
                                        keystring2 = keystring2 + " and " + indexes[cont][cont2] + " = @" + indexes[cont][cont2];
                                    }
                                    if (keystring2.StartsWith(" and ")) keystring2 = keystring2.Substring(5);
                                    indexesSelect[cont] = "select " + KeyList + " from " + TableName + " where " + keystring2;
                                    indexesUpdate[cont] = "update " + TableName + " Set " + setvalues + " where " + keystring2;
                                    indexesRemove[cont] = "delete from " + TableName + " where " + keystring2;
                                }
                                break;
                            #endregion

                            #region EOF
                            // EOF ends the loop normally.
                            case (byte)DumpOperations.EOF:
                                term = true;
                                break;
                            #endregion
                        }
                        // Progress is reported after every command, including table changes and
                        // schema blocks.
                        if (CountCallBackFunc != null)
                        {
                            handle[1] = localdbinserts;
                            CountCallBackFunc(handle);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception, including reading past the end of the stream, marks failure.
                    // After the cleanup in finally it is rethrown as a generic exception, so -1 is
                    // returned only after termination or an unknown schema.
                    HadErrors = true;
                    Error = true;
                }
                finally
                {
                    cmd.Clear();
                    indexTranslations.Clear();
                }

                if (Error)
                {
                    throw new Exception("ReThrowException");
                }
            }

            #region Result average
            // Returns the number of commands processed, or -1.
            if (!HadErrors)
            {                
                return localdbinserts;
            }
            else 
            {                
                 return -1;
            }
            #endregion
        }

        /// <summary>
        /// Returns an "if exists … update … else insert …" statement for the table, keyed by its
        /// primary key, or by all columns when there is none. Unlike the import builder, it
        /// includes id in the update list.
        /// </summary>
        public static string GetUpdateCommand(string TableName)
        {
            string setvalues = null;
            string strcolumnnames = null;
            string values = null;
            string sqlinsert = null;
            string cmd;
            string[] columnnames = null;
            string[] columntypes = null;
            new Hashtable();
            GetTableColumns(TableName, out columnnames, out columntypes);
            string[] TableKeys = GetTableKeys(TableName);
            if (TableKeys.Length == 0)
            {
                TableKeys = (string[])(columnnames.Clone());
            }
            Type[] KeyDataType = GetColumnTypes(TableName, TableKeys);

            string[] ReadColumnNames = columnnames;

            Collection<string[]> indexes = null;


            #region ParamMiss

            for (int cont = 0; cont < columnnames.Length; cont++)
            {
                strcolumnnames += columnnames[cont];
                values = values + "@" + columnnames[cont];
                if (cont != columnnames.Length - 1)
                {
                    strcolumnnames += ",";
                    values += ",";
                }
                setvalues = setvalues + columnnames[cont] + " = @" + columnnames[cont];
                if (cont != columnnames.Length - 1)
                {
                    setvalues += ",";
                }
            }
            string keystring = null;
            string KeyList = null;
            for (int cont = 0; cont < TableKeys.Length; cont++)
            {
                keystring = keystring + TableKeys[cont] + " = @" + TableKeys[cont];
                if (cont != TableKeys.Length - 1) keystring += " and ";
                KeyList = KeyList + "," + TableKeys[cont];
            }
            if (KeyList.Length > 0) KeyList = KeyList.Substring(1);

            KeyDataType = GetColumnTypes(TableName, TableKeys);
            if (setvalues.EndsWith(",")) setvalues = setvalues.Substring(0, setvalues.Length - 1);

            #endregion ParamMiss

            // For table T with key id and column a the result is "if exists(select * from T where
            // id = @id) update T Set id = @id,a = @a Where id = @id else insert into T (id,a)
            // VALUES (@id,@a)".
            sqlinsert = @"if exists(select * from " + TableName + " where " + keystring + ")\n" +
                " update " + TableName + " Set " + setvalues + " Where " + keystring + " \n" +
                "else\n" +
                "insert into " + TableName + " (" + strcolumnnames + ") VALUES (" + values + ")";

            cmd = sqlinsert;

            string sqlremove = @"delete from " + TableName + " where " + keystring;

            if (Array.IndexOf(ReadColumnNames, "id") >= 0)
                indexes = GetTableIndexes(TableName);
            else
                indexes = new Collection<string[]>();

            return cmd;
        }

        #region ImportNew

        /// <summary>
        /// Reads a byte array that has no header.
        /// </summary>
        public static Collection<ImportElement> BuildImportElements(byte[] bts, object TagObject)
        {
            return BuildImportElements(new MemoryStream(bts), false, TagObject);
        }
        /// <summary>
        /// Holds the state of the most recent build. The build loop reads each block through this
        /// field.
        /// </summary>
        public static ImportProccessState CurrentImportStateObject = null;
        public static Collection<ImportElement> BuildImportElements(Stream InStream, bool bReadHeader, object TagObject)
        {
            string SLogMessage = null;
            Stream gzip = InStream;
            
            lock (lockSqlServer)
            {
                // The cached table list is refreshed at most once per TimeBetweeTablesRefresh, so
                // tables created since the last refresh are seen.
                if (DateTime.Now.Subtract(LastSqlTablesRefresh) > TimeBetweeTablesRefresh)
                {
                    sqlTables.Refresh();
                    LastSqlTablesRefresh = DateTime.Now;
                }
            }

            DumpHeader DH;

            if (bReadHeader)
                DH = ReadHeader(gzip);
            else
                DH = LastHeader;

            Collection<ImportElement> resultList = new Collection<ImportElement>();

            // Proceeds when a header was read successfully or header reading was skipped.
            if (!String.IsNullOrEmpty(DH.Prinad) || !bReadHeader)
            {
                ImportProccessState currentState = CurrentImportStateObject = new ImportProccessState();
                ImportElement[] currentImportResult = null;
                // Clears a previous abort so that this build can run.
                m_Termination = false;
                Exception savedEx = null;
                bool Process_throw = false;

                try
                {
                    currentState.TagObject = TagObject;
                    while (!currentState.eof)
                    {
                        // Each call consumes one command and returns zero or more elements.
                        currentImportResult = NextBlock(gzip, CurrentImportStateObject);

                        if (currentImportResult != null)
                        {
                            foreach (ImportElement ie in currentImportResult)
                            {
                                resultList.Add(ie);
                            }
                            currentImportResult = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On error the partial list is dropped and the exception is rethrown, wrapped
                    // with its message.
                    currentState.IsError = true;
                    Process_throw = true;                    
                    savedEx = ex;
                    SLogMessage = ex.Message;
                }
                finally
                {
                    // Parameters and id translations are cleared in every case. Elements hold
                    // their own copies of the parameters.
                    currentState.cmd.Clear();
                    currentState.indexTranslations.Clear();
                }
                if (Process_throw)
                    throw new Exception("ReThrowException " + SLogMessage, savedEx);
            }
            return resultList;
        }

        /// <summary>
        /// Consumes one command from the stream into ImportElement objects. The only database
        /// access is the unique-index lookup for inserts and updates. State carries everything
        /// between calls.
        /// </summary>
        public static ImportElement[] NextBlock(Stream gzip, ImportProccessState State)
        {
            ArrayList ImportElements = new ArrayList();
            
            byte command = (byte)ReadObject(gzip, DumperDataType.Byte);
            if (m_Termination)
            {
                State.eof = true;
                State.IsError = true;
                return (ImportElement[])ImportElements.ToArray(typeof(ImportElement));
            }
            switch (command)
            {
                #region CHANGE
                case (byte)DumpOperations.TableChangeExplicit:
                case (byte)DumpOperations.TableChangeImplicit:
                    State.cmd.Clear();
                    State.TableName = ReadObject(gzip, DumperDataType.String).ToString();
                    // The first letter is upper-cased before lookup, so "abonent" becomes
                    // "Abonent". An empty name throws here.
                    State.TableName = State.TableName[0].ToString().ToUpper() + State.TableName.Substring(1);
                    bool Handled = false;
                    // A handler may rename the table before it is looked up.
                    if (ReadTableNameWhenImporting != null)
                        ReadTableNameWhenImporting(ref State.TableName, ref Handled, State.TagObject);
                    if (!sqlTables.Contains(State.TableName, "dbo"))
                    {
                        // With a handler for unknown tables, its elements are returned and the
                        // previous block and schema flags stay as they were. Without one, the rows
                        // of this table are blocked and its data commands end the read.
                        if (UnknownTableInRecivedData != null)
                        {
                            ImportElement[] res = UnknownTableInRecivedData(State.TableName, gzip);
                            if (res != null)
                            {
                                foreach (ImportElement item in res)
                                {
                                    ImportElements.Add(item);
                                }
                            }
                        }
                        else
                        {
                            State.BlockInput = true;
                            State.SchemaIsKnown = false;
                        }
                    }
                    else
                    {

                        // A statistics element is added only for tables that exist locally.
                        LastDumpStatistics.Add(new DumpStatisticElement(State.TableName));
                        State.BlockInput = false;
                        State.SchemaIsKnown = true;
                        GetTableColumns(State.TableName, out State.columnnames, out State.columntypes);
                        State.TableKeys = GetTableKeys(State.TableName);
                        if (State.TableKeys.Length == 0)
                        {
                            State.TableKeys = (string[])(State.columnnames.Clone());

                            LastDumpStatistics[LastDumpStatistics.Count - 1].ErrorsText += "Таблица не имеет ключей!\n";
                        }
                        State.KeyDataType = GetColumnTypes(State.TableName, State.TableKeys);

                        State.ReadColumnNames = State.columnnames;
                        State.ReadColumnTypes = State.columntypes;
                        State.ReadKeyNames = State.TableKeys;
                        State.ReadKeyDataType = State.KeyDataType;
                        State.ReadValues = new object[State.ReadColumnNames.Length];

                        #region ParamMiss

                        State.strcolumnnames = null;
                        State.values = null;
                        State.setvalues = null;
                        State.keystring = State.KeyList = null;

                        // Identity columns are left out of the insert and update lists unless the
                        // table's descriptor sets DisableIdentities, so the database generates
                        // their values. The descriptor must exist.
                        TableDescriptor td = GetTableDescriptor(State.TableName);
                        lock (lockSqlServer)
                        {
                            for (int cont = 0; cont < State.columnnames.Length; cont++)
                            {
                                if (!sqlTables[State.TableName, "dbo"].Columns[State.columnnames[cont]].Identity || td.DisableIdentities)
                                {
                                    State.strcolumnnames += State.columnnames[cont];
                                    State.values = State.values + "@" + State.columnnames[cont];

                                    // Every entry gets a trailing comma, and the last one is
                                    // removed below.
                                    State.strcolumnnames += ",";
                                    State.values += ",";
                                }
                                if (State.columnnames[cont] != "id")
                                {
                                    if (!sqlTables[State.TableName, "dbo"].Columns[State.columnnames[cont]].Identity || td.DisableIdentities)
                                    {
                                        State.setvalues = State.setvalues + State.columnnames[cont] + " = @" + State.columnnames[cont];
                                        State.setvalues += ",";
                                    }
                                }
                            }
                        }
                        if (State.strcolumnnames.EndsWith(",")) State.strcolumnnames = State.strcolumnnames.Remove(State.strcolumnnames.Length - 1, 1);
                        if (State.values.EndsWith(",")) State.values = State.values.Remove(State.values.Length - 1, 1);
                        if (State.setvalues.EndsWith(",")) State.setvalues = State.setvalues.Remove(State.setvalues.Length - 1, 1);
                        for (int cont = 0; cont < State.TableKeys.Length; cont++)
                        {
                            State.keystring = State.keystring + State.TableKeys[cont] + " = @" + State.TableKeys[cont];
                            if (cont != State.TableKeys.Length - 1) State.keystring += " and ";
                            State.KeyList = State.KeyList + "," + State.TableKeys[cont];
                        }
                        if (State.KeyList.Length > 0) State.KeyList = State.KeyList.Substring(1);
                        State.KeyDataType = GetColumnTypes(State.TableName, State.TableKeys);
                        if (State.setvalues.EndsWith(",")) State.setvalues = State.setvalues.Substring(0, State.setvalues.Length - 1);

                        #endregion

                        // Without a binary key column the statement is "if exists … update … else
                        // insert".
                        if (Array.IndexOf(State.KeyDataType, typeof(byte[])) == -1)
                        {
                            State.sqlinsert = @"if exists(select * from " + State.TableName + " where " + State.keystring + ")\n" +
                                " update " + State.TableName + " Set " + State.setvalues + " Where " + State.keystring + " \n" +
                                "else\n" +
                                "insert into " + State.TableName + " (" + State.strcolumnnames + ") VALUES (" + State.values + ")";
                        }
                        else //Если внешний ключ binary, то "сработает" дубликат ключа
                            State.sqlinsert = @"insert into " + State.TableName + " (" + State.strcolumnnames + ") VALUES (" + State.values + ")";

                        State.sqlremove = @"delete from " + State.TableName + " where " + State.keystring;

                        if (Array.IndexOf(State.ReadColumnNames, "id") >= 0)
                            State.indexes = GetTableIndexes(State.TableName);
                        else
                            State.indexes = new Collection<string[]>();

                        State.indexesSelect = new string[State.indexes.Count];
                        State.indexesUpdate = new string[State.indexes.Count];
                        State.indexesRemove = new string[State.indexes.Count];
                        for (int cont = 0; cont < State.indexes.Count; cont++)
                        {
                            string keystring2 = "";
                            for (int cont2 = 0; cont2 < State.indexes[cont].Length; cont2++)
                            {
                                keystring2 = keystring2 + " and " + State.indexes[cont][cont2] + " = @" + State.indexes[cont][cont2];
                            }
                            if (keystring2.StartsWith(" and ")) keystring2 = keystring2.Substring(5);
                            State.indexesSelect[cont] = "select " + State.KeyList + " from " + State.TableName + " where " + keystring2;
                            State.indexesUpdate[cont] = "update " + State.TableName + " Set " + State.setvalues + " where " + keystring2;
                            State.indexesRemove[cont] = "delete from " + State.TableName + " where " + keystring2;
                        }
                        // An explicit change carries a fresh null map and restarts the map
                        // position.
                        if (command == (byte)DumpOperations.TableChangeExplicit)
                        {
                            State.nulls = (BitArray)ReadObject(gzip, DumperDataType.BitArray);
                            State.ParamNumber = 0;
                        }
                    }
                    break;
                #endregion

                #region colomns values
                case (byte)DumpOperations.InsertData:
                case (byte)DumpOperations.UpdateData:
                    if (State.SchemaIsKnown)
                    {
                        State.cmd.Clear();
                        for (int cont = 0; cont < State.ReadColumnNames.Length; cont++)
                        {

                            // One bit per column of every row, walked by ParamNumber across rows.
                            if (!State.nulls[State.ParamNumber])//Значение не равно NULL
                            {
                                object tempobject = ReadObject(gzip, Type.GetType(State.ReadColumnTypes[cont]).Name);
                                State.ReadValues[cont] = tempobject;
                                State.cmd.Add("@" + State.ReadColumnNames[cont], tempobject);
                            }
                            else
                                State.cmd.Add("@" + State.ReadColumnNames[cont], null);
                            State.ParamNumber++;

                        }
                        State.CommandText = State.sqlinsert;
                        #region limit query behavior
                        // An error while preparing a row produces no element for it, and the read
                        // continues with the next command.
                        try
                        {
                            if (!State.BlockInput)
                            {
                                //новое событие для процедуры вставки таблицы
                                if (GotDataForInserting != null)
                                {
                                    GotDataForInserting((new DataBeforeImportArguments(State.TableName, (DumpOperations)command, State.CommandText, State.cmd, State.TagObject)));
                                }
                                    // Rewrites foreign-key values with ids translated from earlier
                                    // rows, as the streaming import does.
                                    foreach (DictionaryEntry de in State.indexTranslations)
                                    {
                                        lock (lockSqlServer)
                                        {
                                            for (int cont = 0; cont < sqlTables[State.TableName, "dbo"].ForeignKeys.Count; cont++)
                                            {
                                                if (de.Key.ToString().ToLower() == sqlTables[State.TableName, "dbo"].ForeignKeys[cont].ReferencedTable.ToLower())
                                                    if (sqlTables[sqlTables[State.TableName, "dbo"].ForeignKeys[cont].ReferencedTable, "dbo"].Indexes[sqlTables[State.TableName, "dbo"].ForeignKeys[cont].ReferencedKey].IndexedColumns.Contains("id"))
                                                        if (sqlTables[sqlTables[State.TableName, "dbo"].ForeignKeys[cont].ReferencedTable, "dbo"].Indexes[sqlTables[State.TableName, "dbo"].ForeignKeys[cont].ReferencedKey].IndexedColumns.Count == 1)
                                                            if (State.cmd["@" + sqlTables[State.TableName, "dbo"].ForeignKeys[cont].Columns[0].Name] != null)
                                                                if ((de.Value as Hashtable).ContainsKey(State.cmd["@" + sqlTables[State.TableName, "dbo"].ForeignKeys[cont].Columns[0].Name]))
                                                                {
                                                                    State.cmd["@" + sqlTables[State.TableName, "dbo"].ForeignKeys[cont].Columns[0].Name] = (de.Value as Hashtable)[State.cmd["@" + sqlTables[State.TableName, "dbo"].ForeignKeys[cont].Columns[0].Name]];
                                                                    break;
                                                                }
                                            }
                                        }
                                    }
                                    string OrigCommand = State.CommandText;
                                    bool needChange = false;
                                    // Looks for an existing row through each unique index, as
                                    // ImportData does.
                                    for (int j = 0; j < State.indexesSelect.Length; j++)
                                    {
                                        bool again = false;
                                        bool breakIndex = false;
                                        OrigCommand = State.indexesSelect[j];
                                        do
                                        {
                                            again = false;
                                            object innerId = null;
                                            SqlException ex2 = null;
                                            try
                                            {
                                                lock (lockSqlServer)
                                                {
                                                    innerId = sqlServer.ConnectionContext.ExecuteScalar(GetCommandLine(OrigCommand, State.cmd));
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                again = true;
                                                ex2 = ex.InnerException as SqlException;
                                            }
                                            if (innerId != null)
                                            {
                                                if (!State.indexTranslations.ContainsKey(State.TableName))
                                                    State.indexTranslations.Add(State.TableName, new Hashtable());
                                                if (!(State.indexTranslations[State.TableName] as Hashtable).ContainsKey(State.cmd["@id"]))
                                                    (State.indexTranslations[State.TableName] as Hashtable).Add(State.cmd["@id"], innerId);
                                                OrigCommand = State.indexesUpdate[j];
                                                // Also writes the local key into the id parameter,
                                                // so the element carries the existing row's id.
                                                State.cmd["@" + State.ReadColumnNames[Array.IndexOf(State.ReadColumnNames, "id")]] = innerId;
                                                needChange = true;
                                                breakIndex = true;
                                                break;// updating
                                            }

                                            if (again)
                                            {
                                                // Error number 137 gets the same handling as the
                                                // "Must decl" message in ImportData: the named
                                                // variable is added as null and the lookup runs
                                                // again.
                                                if (ex2 != null && ex2.Number == 137)
                                                {
                                                    string variableName = ex2.Message;
                                                    variableName = variableName.Substring(variableName.IndexOf("@"));
                                                    variableName = variableName.Substring(0, variableName.Length - 2);
                                                    State.cmd.Add(variableName, null);
                                                }
                                                else if (ex2.Message.Contains("Invalid column name"))
                                                {
                                                    OrigCommand = State.CommandText;
                                                    break;
                                                }
                                                else
                                                    break;
                                            }
                                        } //at this point again could get true value just in previous catch
                                        while (again);
                                        if (breakIndex)
                                            break;
                                    }
                                    if (needChange)
                                        State.CommandText = OrigCommand;
                                    {
                                        // Each row becomes an element holding a copy of the
                                        // parameters, the chosen command, and the plain upsert as
                                        // BaseCommand. The parameters are cloned because State.cmd
                                        // is cleared for the next row.
                                        ImportElement ie = new ImportElement();
                                        ie.BaseCommand = State.sqlinsert;
                                        ie.Operation = (DumpOperations)command;
                                        ie.Parameters = (Hashtable)State.cmd.Clone();
                                        ie.SqlCommand = State.CommandText;
                                        ie.TableName = State.TableName;
                                        ie.Tag = State.TagObject;
                                        ImportElements.Add(ie);
                                    }
                                
                            }
                        }
                        catch (Exception)
                        {
                        }
                        #endregion
                    }
                    else
                    {
                        // A row for a table without a known schema cannot be decoded, so the read
                        // ends as an error.
                        State.IsError = true;
                        State.eof = true;
                    }
                    break;
                #endregion

                #region RemoveOperations
                case (byte)DumpOperations.RemoveData:
                    if (State.SchemaIsKnown)
                    {
                        State.cmd.Clear();
                        // Key values in the stream's key order and types.
                        for (int cont = 0; cont < State.ReadKeyNames.Length; cont++)
                        {
                            object tempobject = ReadObject(gzip, State.ReadKeyDataType[cont].Name);
                            State.cmd["@" + State.ReadKeyNames[cont]] = tempobject;
                            State.ReadValues[cont] = tempobject;
                        }
                        State.CommandText = State.sqlremove;
                        #region limit query behavior
                        try
                        {
                            if (!State.BlockInput)
                            {
                                ImportElement ie = new ImportElement();
                                ie.Operation = (DumpOperations)command;
                                ie.Parameters = (Hashtable)State.cmd.Clone();
                                ie.SqlCommand = State.CommandText;
                                ie.TableName = State.TableName;
                                ie.Tag = State.TagObject;
                                ImportElements.Add(ie);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        #endregion
                        // Removed is incremented whenever the schema is known, even when no
                        // element is produced.
                        LastDumpStatistics[LastDumpStatistics.Count - 1].Removed++;
                    }
                    else
                    {
                        State.eof = true;
                        State.IsError = true;
                        // Sets the termination flag and reconnects the shared connection.
                        AbortCurrentOperation();
                    }
                    break;
                #endregion

                case (byte)DumpOperations.TableSchema:
                    // The schema string follows the command byte directly.
                    ParseSchema((string)ReadObject(gzip, DumperDataType.String), State);
                    break;

                case (byte)DumpOperations.EOF:
                    State.eof = true;
                    break;
            }
            return (ImportElement[])(ImportElements.ToArray(typeof(ImportElement)));
        }

        public static void ParseSchema(string Schema, ImportProccessState State)
        {
            // For example, "@id|Int32|cName|String" gives columns {id, cName}, types
            // {System.Int32, System.String} and keys {id}.
            string[] splitted = Schema.Split('|');
            string[] columns = new string[splitted.Length / 2];
            string[] types = new string[splitted.Length / 2];
            string[] keys = new string[0];
            Type[] keytypes = new Type[0];

            for (int cont = 0; cont < splitted.Length; cont += 2)
            {
                columns[cont / 2] = splitted[cont];
                types[cont / 2] = "System." + splitted[cont + 1];
                if (columns[cont / 2][0] == '@')
                {
                    columns[cont / 2] = columns[cont / 2].Substring(1);

                    //узнали что выбранная колонка - ключ
                    Array.Resize(ref keys, keys.Length + 1);
                    keys[keys.Length - 1] = columns[cont / 2];
                    Array.Resize(ref keytypes, keytypes.Length + 1);
                    keytypes[keytypes.Length - 1] = Type.GetType(types[cont / 2]);

                }
            }
            State.ReadColumnNames = columns;
            State.ReadColumnTypes = types;
            State.ReadKeyNames = keys;
            State.ReadKeyDataType = keytypes;
            State.ReadValues = new object[State.ReadColumnNames.Length];

            //matching keys
            if (State.SchemaIsKnown)
            {
                if (State.columnnames.Length > columns.Length)
                {
                    State.columnnames = CrossArray(State.columnnames, columns, ref types);
                    State.columntypes = types;
                }
                else
                {
                    State.columnnames = CrossArray(columns, State.columnnames, ref State.columntypes);
                }

                if (State.TableKeys.Length > keys.Length)
                {
                    State.TableKeys = CrossArray(State.TableKeys, keys, ref keytypes);
                    State.KeyDataType = keytypes;
                }
                else
                {
                    State.TableKeys = CrossArray(keys, State.TableKeys, ref State.KeyDataType);
                }
            }
            else
            {
                State.columnnames = columns;
                State.columntypes = types;
                State.TableKeys = keys;
                State.KeyDataType = keytypes;
                // A schema block makes a previously unknown table readable.
                State.SchemaIsKnown = true;
            }

            State.cmd.Clear();

            #region ParamMiss

            State.setvalues = null;
            State.strcolumnnames = null;
            State.values = null;
            lock (lockSqlServer)
            {
                if (sqlTables.Contains(State.TableName, "dbo"))
                {
                    for (int cont = 0; cont < State.columnnames.Length; cont++)
                    {
                        // Identity columns are left out of the insert and update lists, so the
                        // database generates their values.
                        if (!sqlTables[State.TableName, "dbo"].Columns[State.columnnames[cont]].Identity)
                        {
                            State.strcolumnnames += State.columnnames[cont];
                            State.values = State.values + "@" + State.columnnames[cont];
                            if (cont != State.columnnames.Length - 1)
                            {
                                State.strcolumnnames += ",";
                                State.values += ",";
                            }
                        }
                        if (State.columnnames[cont] != "id" && !sqlTables[State.TableName, "dbo"].Columns[State.columnnames[cont]].Identity)
                        {
                            State.setvalues = State.setvalues + State.columnnames[cont] + " = @" + State.columnnames[cont];
                            if (cont != State.columnnames.Length - 1)
                            {
                                State.setvalues += ",";
                            }
                        }
                    }
                }
            }
            State.KeyList = null;
            State.keystring = null;
            for (int cont = 0; cont < State.TableKeys.Length; cont++)
            {
                State.keystring = State.keystring + State.TableKeys[cont] + " = @" + State.TableKeys[cont];
                if (cont != State.TableKeys.Length - 1) State.keystring += " and ";
                State.KeyList = State.KeyList + "," + State.TableKeys[cont];
            }
            if (State.KeyList.Length > 0) State.KeyList = State.KeyList.Substring(1);

            // The statements are rebuilt only when the table exists locally. Otherwise the
            // previous sqlinsert and sqlremove stay in place.
            lock (lockSqlServer)
            {
                if (sqlTables.Contains(State.TableName, "dbo"))
                {
                    State.KeyDataType = GetColumnTypes(State.TableName, State.TableKeys);
                    if (State.setvalues.EndsWith(",")) 
                        State.setvalues = State.setvalues.Substring(0, State.setvalues.Length - 1);

                    State.sqlinsert = @"if exists(select * from " + State.TableName + " where " + State.keystring + ")\n" +
                        " update " + State.TableName + " Set " + State.setvalues + " Where " + State.keystring + " \n" +
                        "else\n" +
                        "insert into " + State.TableName + " (" + State.strcolumnnames + ") VALUES (" + State.values + ")";
                    State.sqlremove = @"delete from " + State.TableName + " where " + State.keystring;
                }

                // The index statements are rebuilt in either case, from the table's unique indexes
                // when the stream has an id column.
                if (Array.IndexOf(State.ReadColumnNames, "id") >= 0)
                    State.indexes = GetTableIndexes(State.TableName);
                else
                    State.indexes = new Collection<string[]>();

                State.indexesSelect = new string[State.indexes.Count];
                State.indexesUpdate = new string[State.indexes.Count];
                State.indexesRemove = new string[State.indexes.Count];
                for (int cont = 0; cont < State.indexes.Count; cont++)
                {
                    string keystring2 = "";
                    for (int cont2 = 0; cont2 < State.indexes[cont].Length; cont2++)
                    {
                        keystring2 = keystring2 + " and " + State.indexes[cont][cont2] + " = @" + State.indexes[cont][cont2];
                    }
                    if (keystring2.StartsWith(" and ")) keystring2 = keystring2.Substring(5);
                    State.indexesSelect[cont] = "select " + State.KeyList + " from " + State.TableName + " where " + keystring2;
                    State.indexesUpdate[cont] = "update " + State.TableName + " Set " + State.setvalues + " where " + keystring2;
                    State.indexesRemove[cont] = "delete from " + State.TableName + " where " + keystring2;
                }
            }
            #endregion
        }

        /// <summary>
        /// Applies one prepared element to the database and returns 1, or 0 when BeforeItemInserted
        /// cancels an insert. Only InsertData and RemoveData run SQL here, and an element of any
        /// other operation returns 1 without executing.
        /// </summary>
        public static int ImportData(ImportElement Elem)
        {
            string SqlCommand = Elem.SqlCommand;
            Hashtable Parameters = Elem.Parameters;
            string InsertedTableName = Elem.TableName;
            object TagObject = Elem.Tag;

            TableDescriptor td;
            
            if (Elem.Operation == DumpOperations.InsertData)
            {
                DataBeforeImportArguments eBI = new DataBeforeImportArguments(InsertedTableName,
                                                    Elem.Operation,
                                                    SqlCommand,
                                                    Parameters,
                                                    TagObject);

                if (BeforeItemInserted != null)
                {
                    BeforeItemInserted(eBI);
                }
                if (!eBI.Cancel)
                {
                    td = GetTableDescriptor(Elem.TableName);
                    // Without a descriptor, or with DisableIdentities set, the command is wrapped
                    // in IDENTITY_INSERT on and off, so explicit identity values are accepted.
                    if (td == null || td.DisableIdentities)
                    {

                        lock (Dumper2.lockSqlServer)
                        {
                            sqlServer.ConnectionContext.ExecuteScalar(@"set IDENTITY_INSERT " + QuoteIdentifier(Elem.TableName) + " on" + "\n" +
                                "\n" +
                                GetCommandLine(SqlCommand, Parameters) + "\n" +
                                "set identity_insert " + QuoteIdentifier(Elem.TableName) + " off" + "\n");
                        }
                    }
                    else
                    {
                        // A null command means the element carries only parameters. An insert is
                        // then built from them, quoting each name (the key minus its '@') and
                        // rendering each value with VDB.GetString.
                        if (SqlCommand != null)
                        {
                            lock (Dumper2.lockSqlServer)
                            {
                                sqlServer.ConnectionContext.ExecuteScalar(GetCommandLine(SqlCommand, Parameters));
                            }
                        }
                        else // SqlCommand == null
                        {
                            string FieldsString = null;
                            string ValuesString = null;
                            bool first = true;

                            foreach (DictionaryEntry de in Parameters)
                            {
                                // Null values are kept and empty-string values are skipped, so a
                                // parameter holding "" takes the column's default.
                                if (de.Value == null || de.Value.ToString() != "")
                                {
                                    if (first)
                                    {
                                        first = false;
                                        FieldsString += QuoteIdentifier(Convert.ToString(de.Key).Substring(1));
                                        ValuesString += VDB.GetString(de.Value);
                                    }
                                    else
                                    {
                                        FieldsString += ("," + QuoteIdentifier(Convert.ToString(de.Key).Substring(1)));
                                        ValuesString += ("," + VDB.GetString(de.Value));
                                    }
                                }
                            }
                            lock (Dumper2.lockSqlServer)
                            {
                                sqlServer.ConnectionContext.ExecuteScalar(@"insert into " + QuoteIdentifier(Elem.TableName) + "(" + FieldsString + ") " +
                                  "values(" + ValuesString + ")");
                            }
                        }
                    }
                    if (AfterItemInserted != null)
                    {
                        AfterItemInserted(InsertedTableName, SqlCommand, Parameters, TagObject);
                    }
                }
                else
                    return 0;
            }
            else if (Elem.Operation == DumpOperations.RemoveData)
            {
                lock (Dumper2.lockSqlServer)
                {
                    sqlServer.ConnectionContext.ExecuteScalar(GetCommandLine(SqlCommand, Parameters));
                }
                // Removes notify AfterItemDeleted, not AfterItemInserted.
                if (AfterItemDeleted != null) 
                    AfterItemDeleted(InsertedTableName, SqlCommand, Parameters, TagObject);
            }
            return 1;
        }

        /// <summary>
        /// Wraps the name in brackets and doubles any ']', so a]b becomes [a]]b].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        #endregion ImportNew
        #endregion import

        #region snapshot
        /// <summary>
        /// Imports a gzip dump file with progress reporting. After the counting pass,
        /// importPartShotRestartFunc reopens the file. Returns true unless ImportData returned -1,
        /// and exceptions propagate.
        /// </summary>
        public static bool importPartShot(string sFileIn, DBOperationCallBack callBackFunc, Hashtable FiringDelegaes)
        {
            GZipStream gzip = new GZipStream(File.OpenRead(sFileIn), CompressionMode.Decompress);
            int r = ImportData(gzip, callBackFunc, false, importPartShotRestartFunc, true, null);
            gzip.Close();
            return r >= 0;
        }

        private static Stream importPartShotRestartFunc(Stream old)
        { 
            // Recovers the path from the GZipStream's underlying FileStream, so the old stream
            // must wrap a FileStream.
            string fName = ((old as GZipStream).BaseStream as FileStream).Name;
            old.Close();
            return new GZipStream(File.OpenRead(fName), CompressionMode.Decompress);
        }

        /// <summary>
        /// Сохраняет информацию об истории таблицы(целеиком)
        /// </summary>
        /// <param name="gzip">Поток в который сохраняется информация</param>
        /// <param name="dt">Сохраняемая таблица</param>
        /// <returns>Возвращает количество записанных байт</returns>
        public static int SnapTable(Stream gzip, MyDataTable dt, bool withSchema)
        {
            // Writes a whole table as one explicit table change: the name, a null map with one bit
            // per cell in row-major order, an optional schema block, then one InsertData command
            // per row followed by its non-null values in column order. Returns the number of bytes
            // written. For 2 rows × 3 columns the map has 6 bits, and cell (1,2) is bit 1·3+2 = 5.
            int writedBytes = 0;

            if (dt != null && dt.Rows.Count > 0)
            {
                // A table without a name cannot be written, because the reader looks tables up by
                // name.
                if (String.IsNullOrEmpty(dt.TableName))
                    throw new ArgumentException("Bad data dable in SnapTable");
                // Handlers receive the table and the output stream before anything is written for
                // this table.
                if (GotDataForExporting != null)
                {
                    GotDataForExporting(dt , gzip);
                }

                LastDumpStatistics.Add(new DumpStatisticElement(dt.TableName));

                BitArray nulls = new BitArray(dt.Rows.Count * dt.Columns.Count);
                for (int rows_cont = 0; rows_cont < dt.Rows.Count; rows_cont++)
                    for (int columns_cont = 0; columns_cont < dt.Columns.Count; columns_cont++)
                    {
                        // Only DBNull counts as null. Every other value is written with
                        // WriteObject.
                        if (dt.Rows[rows_cont][columns_cont].GetType() == typeof(DBNull))
                        {
                            nulls.Set(rows_cont * dt.Columns.Count + columns_cont, true);
                        }
                    }
                writedBytes += WriteObject(gzip, (Byte)DumpOperations.TableChangeExplicit, true);
                writedBytes += WriteObject(gzip, dt.TableName, true);
                writedBytes += WriteObject(gzip, nulls, true);
                if (withSchema)
                {
                    writedBytes += WriteObject(gzip, (Byte)DumpOperations.TableSchema, true);
                    writedBytes += WriteObject(gzip, GetWritableSchema(dt.TableName), true);
                }

                for (int cont = 0; cont < dt.Rows.Count; cont++)
                {
                    writedBytes += WriteObject(gzip, (Byte)DumpOperations.InsertData, true);
                    LastDumpStatistics[LastDumpStatistics.Count - 1].Inserted++;
                    for (int cont2 = 0; cont2 < dt.Columns.Count; cont2++)
                    {
                        if (!(nulls[cont * dt.Columns.Count + cont2]))
                        { 
                          writedBytes += WriteObject(gzip, dt.Rows[cont][cont2], true);
                        }
                    }
                }
            }
            return writedBytes;
        }

        public static void SnapTable(Stream gzip, string tablename, bool withSchema)
        {
            // Loads all rows with select * and snapshots them under the given name.
            MyDataTable dt = VDB.SQLExec("select * from " + tablename);
            dt.TableName = tablename;
            SnapTable(gzip, dt, withSchema);
            return;
        }

        /// <summary>
        /// Сохраняет всю базу данных целеиком
        /// </summary>
        /// <param name="sFileOut">Путь куда сохраняется файл</param>
        /// <param name="tables">Списко типов таблиц которые будут сохранены</param>
        public static void SaveAllDB(string sFileOut, TypeOfTables tables)
        {
            // Overwrites sFileOut with a gzip dump: the header, every table in dependency order
            // whose type falls within tables, each with its schema, then EOF.
            LastDumpStatistics.Clear();
            File.Delete(sFileOut);
            GZipStream gzip = new GZipStream(File.OpenWrite(sFileOut), CompressionMode.Compress);
            DumpHeader dh = new DumpHeader();

            // 0x70 is Global | Local | Data, whatever tables holds.
            dh.byteTableType = (byte)0x70;
            dh.dFrom = new DateTime(2000, 1, 1);
            dh.dTo = DateTime.Now;
            // Readers treat an empty Prinad as an unreadable header, so "------" is written when
            // MyCodeIdentifier is null.
            dh.Prinad = (MyCodeIdentifier == null) ? "------" : MyCodeIdentifier;//file identifier

            WriteHeader(gzip, dh);
            foreach (TableDescriptor rcont in SortedTableNames)
            {
                // With tables = ALLNodel_Tables, a Data table passes (0x40 & 0x70 = 0x40) and a
                // System table does not (0x80 & 0x70 = 0).
                if ((rcont.TableType & tables) == rcont.TableType)
                {
                    SnapTable(gzip, rcont.TableName, true);
                }
            }
            WriteObject(gzip, ((byte)DumpOperations.EOF), true);
            gzip.Close();
        }

        /// <summary>
        /// Декодирует заголовок дампа
        /// </summary>
        /// <param name="fname">Дамп поток</param>
        /// <returns>заголовок дампа</returns>
        public static DumpHeader GetHeader(string fname)
        {
            // Reads only the header of a dump file. When it cannot be read, shows an error and
            // returns a header whose Prinad is empty.
            DumpHeader dh = new DumpHeader();
            GZipStream gzip = new GZipStream(File.OpenRead(fname), CompressionMode.Decompress);
            try
            {
                dh = ReadHeader(gzip);
                if (String.IsNullOrEmpty(dh.Prinad))
                {
                    MessageBox.Show(_InvokeForm, "Не удается прочитать файл импорта!",
                        "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(_InvokeForm, "Не удается прочитать файл импорта!", "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            gzip.Close();
            return dh;
        }

        /// <summary>
        /// Очищает базу данных в соответствии со всеми параметрами
        /// </summary>
        /// <param name="callB"></param>
        /// <param name="tables"></param>
        public static void CleanDataBase(DBOperationCallBack callB, TypeOfTables tables)
        {
            // Empties _Changes, then deletes all rows from the selected tables in reverse
            // dependency order, so referencing tables are emptied before the tables they
            // reference. Stops early once the termination flag is set. Progress is reported as
            // {table count, tables processed so far}.
            int[] handle = new int[] { SortedTableNames.Count, 0 };
            if (callB != null) callB(handle);
            VDB.SQLExec("delete from _Changes");
            for (int cont = SortedTableNames.Count - 1; cont >= 0; cont--)
            {
                TableDescriptor rcont = SortedTableNames[cont];
                if ((rcont.TableType & tables) == rcont.TableType)
                {
                    if (m_Termination) break;
                    MyDataTable dt = VDB.SQLExec("delete from " + rcont.TableName);
                    if (dt != null)
                    {
                        handle[1] = SortedTableNames.Count - cont;
                        if (callB != null) callB(handle);
                        dt.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Декодирует заголовок файла дампа
        /// </summary>
        /// <param name="gzip">Поток</param>
        /// <returns>Возвращает распарсенный заголовок дампа</returns>
        private static DumpHeader ReadHeader(Stream gzip)
        {
            // The layout is the marker string, a version string, the table-type byte, the Prinad
            // string, then the start and end dates as Int32 seconds. A wrong marker returns an
            // empty header and leaves the stream just after the marker.
            DumpHeader dh = new DumpHeader();
            if (ReadObject(gzip, DumperDataType.String).ToString() != "UZDMP") return dh;

            dh.DBVersion = (string)ReadObject(gzip, DumperDataType.String);
            dh.byteTableType = (byte)ReadObject(gzip, DumperDataType.Byte);
            dh.Prinad = (string)ReadObject(gzip, DumperDataType.String);
            dh.dFrom = GetDateFromBytes((Int32)ReadObject(gzip, DumperDataType.Int32));
            dh.dTo = GetDateFromBytes((Int32)ReadObject(gzip, DumperDataType.Int32));           
            return dh;
        }

        /// <summary>
        /// Изначальная запись заголовка дампа
        /// </summary>
        /// <param name="gzip">Поток</param>
        /// <param name="header">Заголовок дампа</param>
        private static void WriteHeader(Stream gzip, DumpHeader header)
        {
            // The version is written as an empty string.
            Dumper2.WriteObject(gzip, "UZDMP", true);
            Dumper2.WriteObject(gzip, "", true);
            Dumper2.WriteObject(gzip, header.byteTableType, true);
            Dumper2.WriteObject(gzip, header.Prinad, true);
            DateTime dFrom = header.dFrom;
            // dFrom is cut back to midnight. dTo becomes the last second of its day, midnight of
            // the next day minus one second, so 14:30 gives 23:59:59 of the same day.
            DateTime dTo = header.dTo;
            //start
            Dumper2.WriteObject(gzip, Dumper2.GetDate2Bytes(((dFrom.AddHours(-dFrom.Hour)).AddMinutes(-dFrom.Minute)).AddSeconds(-dFrom.Second).AddMilliseconds(-dFrom.Millisecond)), true);
            //end
            Dumper2.WriteObject(gzip, Dumper2.GetDate2Bytes((((dTo.AddHours(-dTo.Hour)).AddMinutes(-dTo.Minute)).AddSeconds(-dTo.Second-1)).AddMilliseconds(-dTo.Millisecond).AddDays(1)), true);
        }
        #endregion snapshot

        #region descriptors

        /// <summary>
        /// Возвращает тип таблицы(Global, Local, Data, System)
        /// </summary>
        /// <param name="cTableName">Название таблицы</param>
        /// <returns></returns>
        public static TypeOfTables GetTableType(string cTableName)
        {
            // Reads the TableType extended property as the letters D, L, G or S, in any case. Here
            // a stored type wins over the name rules. Without a usable property, a leading '_' or
            // a name that does not change when upper-cased means System, and anything else means
            // Data.
            lock (Dumper2.lockSqlServer)
            {
                if (sqlTables.Contains(cTableName, "dbo"))
                    if (sqlTables[cTableName, "dbo"].ExtendedProperties.Contains("TableType"))
                    {
                        switch (sqlTables[cTableName, "dbo"].ExtendedProperties["TableType"].Value.ToString().ToUpper())
                        {
                            case "D":
                                return TypeOfTables.Data;

                            case "L":
                                return TypeOfTables.Local;

                            case "G":
                                return TypeOfTables.Global;

                            case "S":
                                return TypeOfTables.System;
                        }
                    }
                if (cTableName[0] == '_')
                {
                    return TypeOfTables.System;
                }
                else if (cTableName.ToUpper() == cTableName)
                {
                    return TypeOfTables.System;
                }
                return TypeOfTables.Data;
            }
        }

        /// <summary>
        /// Возвращает тип экспорта таблицы
        /// </summary>
        /// <param name="cTableName">Название таблицы</param>
        /// <returns></returns>
        public static DumpType GetTableDumpType(string cTableName)
        {
            // F gives Full, C gives Changing, and N, any other value or no property gives None.
            lock (Dumper2.lockSqlServer)
            {
                if (sqlTables.Contains(cTableName, "dbo"))
                    if (sqlTables[cTableName, "dbo"].ExtendedProperties.Contains("DumpType"))
                    {
                        switch (sqlTables[cTableName, "dbo"].ExtendedProperties["DumpType"].Value.ToString().ToUpper())
                        {
                            case "F":
                                return DumpType.Full;

                            case "C":
                                return DumpType.Changing;

                            case "N":
                                return DumpType.None;
                        }
                    }
                return DumpType.None;
            }
        }

        /// <summary>
        /// Возвращает extended property parameter
        /// </summary>
        /// <param name="cTableName">Название таблицы</param>
        /// <param name="cPropertyName">Название свойства</param>
        /// <returns>Возвращает значение запрошенного свойства</returns>
        public static string GetExPropery(string cTableName, string cPropertyName)
        {
            // Returns the property value as a string, or null when the table or the property is
            // missing.
            lock (Dumper2.lockSqlServer)
            {
                if (sqlTables.Contains(cTableName, "dbo") && sqlTables[cTableName, "dbo"].ExtendedProperties.Contains(cPropertyName))
                {
                    return Convert.ToString(sqlTables[cTableName, "dbo"].ExtendedProperties[cPropertyName].Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Возвращает размер таблицы
        /// </summary>
        /// <param name="cTableName">Название таблицы</param>
        /// <returns>Возвращает размер запрашиваемой таблицы</returns>
        public static long GetTableSize(string cTableName)
        {
            // Index space plus data space as SMO reports them in kilobytes, times 1024 to give
            // bytes. Returns -1 for an unknown table.
            lock (lockSqlServer)
            {
                if (sqlTables.Contains(cTableName, "dbo"))
                {
                    return Convert.ToInt64((sqlTables[cTableName, "dbo"].IndexSpaceUsed + sqlTables[cTableName, "dbo"].DataSpaceUsed) * 1024);
                }
                return -1;
            }
        }

        /// <summary>
        /// Устанавливает extended property tables
        /// </summary>
        /// <param name="cTableName">Таблица с свойством которой нужно сделать манипуляцию</param>
        /// <param name="cPropertyName">Название свойства</param>
        /// <param name="Value">Значение свойства</param>
        public static void SetExProperty(string cTableName, string cPropertyName, string Value)
        {
            // Creates the property if it is missing, sets it and saves it with Alter. Unknown
            // tables are ignored.
            lock (lockSqlServer)
            {
                if (sqlTables.Contains(cTableName, "dbo"))
                {
                    if (!sqlTables[cTableName, "dbo"].ExtendedProperties.Contains(cPropertyName))
                    {
                        sqlTables[cTableName, "dbo"].ExtendedProperties.Add(new ExtendedProperty(sqlTables[cTableName, "dbo"], cPropertyName));
                    }
                    sqlTables[cTableName, "dbo"].ExtendedProperties[cPropertyName].Value = Value;
                    sqlTables[cTableName, "dbo"].Alter();
                }
            }
        }

        /// <summary>
        /// Устанавливает тип таблицы
        /// </summary>
        /// <param name="cTableName">Таблица с свойством которой нужно сделать манипуляцию</param>
        /// <param name="T">Устанавливаемый тип таблицы</param>
        public static void SetTableType(string cTableName, TypeOfTables T)
        {
            // Stores the type as a letter: G, L or S, and D for Data or any other value, combined
            // flags included.
            lock (Dumper2.lockSqlServer)
            {
                if (sqlTables.Contains(cTableName, "dbo"))
                {
                    if (!sqlTables[cTableName, "dbo"].ExtendedProperties.Contains("TableType"))
                    {
                        sqlTables[cTableName, "dbo"].ExtendedProperties.Add(new ExtendedProperty(sqlTables[cTableName, "dbo"], "TableType"));
                    }
                    string val = "D";
                    if (T == TypeOfTables.Global) val = "G";
                    else if (T == TypeOfTables.Local) val = "L";
                    else if (T == TypeOfTables.System) val = "S";
                    sqlTables[cTableName, "dbo"].ExtendedProperties["TableType"].Value = val;
                    sqlTables[cTableName, "dbo"].Alter();
                }
            }
        }

        /// <summary>
        /// Stores the string exactly as given. GetTableType upper-cases it when reading.
        /// </summary>
        public static void SetTableType(string cTableName, string T)
        {
            lock (Dumper2.lockSqlServer)
            {
                if (sqlTables.Contains(cTableName, "dbo"))
                {
                    if (!sqlTables[cTableName, "dbo"].ExtendedProperties.Contains("TableType"))
                    {
                        sqlTables[cTableName, "dbo"].ExtendedProperties.Add(new ExtendedProperty(sqlTables[cTableName, "dbo"], "TableType"));
                    }
                    sqlTables[cTableName, "dbo"].ExtendedProperties["TableType"].Value = T;
                    sqlTables[cTableName, "dbo"].Alter();
                }
            }
        }
        #endregion descriptors

        #region Функции для сохранения дерева

        /// <summary>
        /// Сохраняет родительские записи указанной записи
        /// </summary>
        /// <param name="outfile">Файл для сохранения данных</param>
        /// <param name="TableName">Название таблицы</param>
        /// <param name="where">Условие отбора записи</param>
        private static void m_SaveParents(Stream outfile, string TableName, string where)
        {
            // Writes, parents first, the rows referenced by the first row matching where. Each
            // non-global foreign key is followed by its first column only. Parent rows already
            // listed in TreeWorkedTables are skipped, and errors for a single key are ignored.
            MyDataTable dt = VDB.SQLExec("select * from " + TableName + " where " + where);
            string DatarowHash = null;

            lock (Dumper2.lockSqlServer)
            {
                foreach (ForeignKey fkcont in sqlTables[TableName, "dbo"].ForeignKeys)
                {
                    string fk = fkcont.ReferencedTable;
                    if (GetTableType(fk) != TypeOfTables.Global)
                    {
                        try
                        {
                            string pk = sqlTables[fk, "dbo"].Indexes[fkcont.ReferencedKey].IndexedColumns[0].Name;
                            if (dt.Rows.Count > 0)
                            {
                                DatarowHash = dt.GC(0, fkcont.Columns[0].Name).ToString();

                                bool WasInThisDump = false;
                                for (int cont3 = 0; cont3 < TreeWorkedTables.Count; cont3++)
                                {
                                    if (TreeWorkedTables[cont3][0].ToString() == fk && TreeWorkedTables[cont3][1].ToString() == DatarowHash)
                                    {
                                        WasInThisDump = true;
                                        break;
                                    }
                                }
                                if (!WasInThisDump)
                                {

                                    // Recursion writes the grandparents before this parent.
                                    m_SaveParents(outfile, fk, pk + " = '" + DatarowHash + "'");
                                    MyDataTable dt2 = VDB.SQLExec("select * from " + fk + " where " + pk + " = '" + DatarowHash + "'");
                                    if (dt2 != null && dt2.Rows.Count > 0)
                                    {
                                        dt2.TableName = fk;
                                        Dumper2.SnapTable(outfile, dt2, false);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        public static void m_GetTree(Stream outfile, string TableName, string where)
        {
            // Recursively writes a record and everything it depends on. First come the non-global
            // parent rows it references through NoAction keys, then the matching rows themselves
            // through SnapTable, then the cascade child rows of each row. TreeWorkedTables
            // prevents repeats and cycles. Tables whose names start with _temp_ are skipped.
            if ((TableName).ToLower().StartsWith("_temp_")) return;

            MyDataTable dt = VDB.SQLExec("select * from " + TableName + " where " + where);
            Collection<StringCollection> MyFields2;
            Collection<StringCollection> ForeignFields2;
            StringCollection fkeys2 = GetChildTables(TableName, true, out MyFields2, out ForeignFields2);
            string DatarowHash = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                // Records the first row's id as visited when the table has an id column.
                if (dt.Columns.Contains("id"))
                    DatarowHash = dt.GC(0, "id").ToString();
                TreeWorkedTables.Add(new object[] { TableName, DatarowHash });
            }
            if (dt != null)
            {
                dt.TableName = TableName;
                lock (lockSqlServer)
                {
                    foreach (ForeignKey fkcont in sqlTables[TableName, "dbo"].ForeignKeys)
                    {
                        string fk = fkcont.ReferencedTable;

                        // Only parents whose deletion would be blocked, with delete action
                        // NoAction, are followed, and global tables never are.
                        if (GetTableType(fk) != TypeOfTables.Global && fkcont.DeleteAction == ForeignKeyAction.NoAction)
                        {
                            try
                            {
                                string pk = sqlTables[fk, "dbo"].Indexes[fkcont.ReferencedKey].IndexedColumns[0].Name;
                                if (dt.Rows.Count > 0)
                                {
                                    for (int rowscont = 0; rowscont < dt.Rows.Count; rowscont++)
                                    {
                                        DatarowHash = dt.GC(rowscont, fkcont.Columns[0].Name).ToString();
                                        bool WasInThisDump = false;
                                        for (int cont3 = 0; cont3 < TreeWorkedTables.Count; cont3++)
                                        {
                                            if (TreeWorkedTables[cont3][0].ToString().ToLower() == fk.ToLower() && TreeWorkedTables[cont3][1].ToString() == DatarowHash)
                                            {
                                                WasInThisDump = true;
                                                break;
                                            }
                                        }
                                        if (!WasInThisDump)
                                        {
                                            // Quotes in the value are doubled before it goes into
                                            // the where text.
                                            m_GetTree(outfile, fk, pk + " = '" + DatarowHash.Replace("'", "''") + "'");
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                TableDescriptor td = GetTableDescriptor(TableName);
                // The schema block is included when the table's descriptor asks for it, and left
                // out when there is no descriptor.
                if (td != null) Dumper2.SnapTable(outfile, dt, td.StoringWithShcema);
                else Dumper2.SnapTable(outfile, dt, false);

                for (int rowscont = 0; rowscont < dt.Rows.Count; rowscont++)
                {
                    for (int cont2 = 0; cont2 < fkeys2.Count; cont2++)
                    {
                        if (GetTableType(fkeys2[cont2]) != TypeOfTables.Global)
                        {
                            string where2 = "";
                            for (int cont3 = 0; cont3 < MyFields2[cont2].Count; cont3++)
                            {
                                // Builds "childCol = value and …" from the parent row. The final
                                // Substring removes "and " and leaves one trailing space, as in
                                // "ParentID = 5 ".
                                where2 += ForeignFields2[cont2][cont3] + " = " + VDB.GetString(dt.GC(rowscont, MyFields2[cont2][cont3])) + " and ";
                            }
                            where2 = where2.Substring(0, where2.Length - 4);
                            m_GetTree(outfile, fkeys2[cont2], where2);
                        }
                    }
                }
                // Raised after the row and its children have been written.
                if (SnappedTable != null) SnappedTable(outfile, TableName, where);
            }
        }

        /// <summary>
        /// Writes the tree for the row with this id into memory, then reads it back as import
        /// elements without a header.
        /// </summary>
        public static Collection<ImportElement> GetTree(string TableName, string id)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                GetTree(ms, TableName, "id = '" + (id ?? "").Replace("'", "''") + "'");
                ms.Seek(0, SeekOrigin.Begin);
                return BuildImportElements(ms, false, null);
            }
        }

        public static void GetTree(Stream outfile, string TableName, string where)
        {
            // A new walk starts with no visited rows.
            if (TreeWorkedTables != null)
            {
                TreeWorkedTables.Clear();
            }
            else
            {
                TreeWorkedTables = new Collection<object[]>();
            }

            lock (lockSqlServer)
            {
                // Refreshes the cached table list when it is older than TimeBetweeTablesRefresh,
                // as BuildImportElements does.
                if (DateTime.Now.Subtract(LastSqlTablesRefresh) > TimeBetweeTablesRefresh)
                {
                    sqlTables.Refresh();
                    LastSqlTablesRefresh = DateTime.Now;
                }
            }
            m_GetTree(outfile, TableName, where);
            // EOF ends the stream, so BuildImportElements stops there.
            WriteObject(outfile, (byte)DumpOperations.EOF, true);
        }

        /// <summary>
        /// Names of all tables a tree export of TableName may touch, each with its first letter
        /// upper-cased, leaving out names that start with "_gis" and the name "_Abonent".
        /// </summary>
        public static string[] GetTreeTableNames(string TableName)
        {
            StringCollection Names = new StringCollection();
            m_GetTreeTableNames(TableName, Names);
            for (int cont = Names.Count - 1; cont >= 0; cont--)
            {
                Names[cont] = Names[cont][0].ToString().ToUpper() + Names[cont].Substring(1);
                if (Names[cont].StartsWith("_gis") || Names[cont] == "_Abonent") Names.RemoveAt(cont);
            }
            string[] Res = new string[Names.Count];
            Names.CopyTo(Res, 0);
            return Res;
        }

        /// <summary>
        /// Adds the non-global NoAction parents, then the table itself, then recurses into the
        /// cascade children. A name already present is not added again.
        /// </summary>
        private static void m_GetTreeTableNames(string TableName, StringCollection Names)
        {
            StringCollection fkeys2 = GetChildTables(TableName);
            lock (lockSqlServer)
            {
                if (sqlTables[TableName, "dbo"] != null)
                {
                    foreach (ForeignKey fkcont in sqlTables[TableName, "dbo"].ForeignKeys)
                    {
                        string fk = fkcont.ReferencedTable;

                        if (GetTableType(fk) != TypeOfTables.Global && fkcont.DeleteAction == ForeignKeyAction.NoAction)
                        {
                            if (!Names.Contains(fk))
                            {
                                Names.Add(fk);
                            }
                        }
                    }
                }
            }
            if (!Names.Contains(TableName)) Names.Add(TableName);

            for (int cont2 = 0; cont2 < fkeys2.Count; cont2++)
            {
                if (GetTableType(fkeys2[cont2]) != TypeOfTables.Global)
                {
                    m_GetTreeTableNames(fkeys2[cont2], Names);
                }
            }
        }

        /// <summary>
        /// Walks the same tree as GetTree but collects, per table, the id values that would be
        /// written, without writing any rows.
        /// </summary>
        public static HashTableTypedDouble<string, StringCollection> GetTreeTableNamesAndIDs(string TableName, string ID)
        {
            HashTableTypedDouble<string, StringCollection> Names = new HashTableTypedDouble<string, StringCollection>();
            TreeWorkedTables.Clear();
            m_GetTreeTableNamesAndIDs(TableName, "id = '" + (ID ?? "").Replace("'", "''") + "'", Names);
            return Names;
        }

        private static void m_GetTreeTableNamesAndIDs(string TableName, string where, HashTableTypedDouble<string, StringCollection> ReturnCollection)
        {
            // Selects only the id column of the rows matching where.
            MyDataTable dt = VDB.SQLExec("select id from " + TableName + " where " + where);
            Collection<StringCollection> MyFields2;
            Collection<StringCollection> ForeignFields2;
            StringCollection fkeys2 = GetChildTables(TableName, true, out MyFields2, out ForeignFields2);
            string DatarowHash = null;
            if (dt.Rows.Count > 0)
            {
                if (ReturnCollection[TableName] == null)
                {
                    ReturnCollection[TableName] = new StringCollection();
                }
                if (dt.Columns.Contains("id"))
                {
                    for (int Cont = 0; Cont < dt.Rows.Count; Cont++)
                    {
                        DatarowHash = dt.GC(Cont, "id").ToString();
                        // Each id is both recorded as visited and returned under its table.
                        TreeWorkedTables.Add(new object[] { TableName, DatarowHash });
                        ReturnCollection[TableName].Add(DatarowHash);
                    }
                }
            }
            if (dt != null)
            {
                dt.TableName = TableName;
                lock (lockSqlServer)
                {
                    foreach (ForeignKey fkcont in sqlTables[TableName, "dbo"].ForeignKeys)
                    {
                        string fk = fkcont.ReferencedTable;
                        if (GetTableType(fk) != TypeOfTables.Global && fkcont.DeleteAction == ForeignKeyAction.NoAction)
                        {
                            try
                            {
                                string pk = sqlTables[fk, "dbo"].Indexes[fkcont.ReferencedKey].IndexedColumns[0].Name;
                                if (dt.Rows.Count > 0)
                                {
                                    for (int Rows = 0; Rows < dt.Rows.Count; Rows++)
                                    {
                                        DatarowHash = dt.GC(Rows, fkcont.Columns[0].Name).ToString();
                                        bool WasInThisDump = false;
                                        for (int cont3 = 0; cont3 < TreeWorkedTables.Count; cont3++)
                                        {
                                            if (TreeWorkedTables[cont3][0].ToString().ToLower() == fk.ToLower() && TreeWorkedTables[cont3][1].ToString() == DatarowHash)
                                            {
                                                WasInThisDump = true;
                                                break;
                                            }
                                        }
                                        if (!WasInThisDump)
                                        {
                                            // Parents are followed by the first foreign-key
                                            // column, with quotes doubled.
                                            m_GetTreeTableNamesAndIDs(fk, pk + " = '" + DatarowHash.Replace("'", "''") + "'", ReturnCollection);
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                for (int rowscont = 0; rowscont < dt.Rows.Count; rowscont++)
                {
                    for (int cont2 = 0; cont2 < fkeys2.Count; cont2++)
                    {
                        if (GetTableType(fkeys2[cont2]) != TypeOfTables.Global)
                        {
                            string where2 = "";
                            for (int cont3 = 0; cont3 < MyFields2[cont2].Count; cont3++)
                            {
                                where2 += ForeignFields2[cont2][cont3] + " = " + VDB.GetString(dt.GC(rowscont, MyFields2[cont2][cont3])) + " and ";
                            }
                            where2 = where2.Substring(0, where2.Length - 4);
                            // Children are followed with the same "childCol = value" condition
                            // that m_GetTree uses.
                            m_GetTreeTableNamesAndIDs(fkeys2[cont2], where2, ReturnCollection);
                        }
                    }
                }
            }
        }
        #endregion

        #region Checking
        //Проверяет в таблице _MessageType наличие описания всех таблиц и дополняет его недостоющими
        public static void CheckDescribedTables()
        {
            // Brings _MessageType in line with the database's tables. It inserts a row for each
            // table without one, taking the caption from the Caption property, fills in empty
            // captions, and deletes rows for tables that no longer exist. It then rebuilds the
            // sorted names and the descriptors.
            MyDataTable dt = VDB.SQLExec("SELECT     sqlite_master.name, _MessageType.*\nFROM         sqlite_master LEFT OUTER JOIN\n_MessageType ON sqlite_master.name = _MessageType.cTable\nWHERE     (sqlite_master.type = 'table' and sqlite_master.name not like 'sqlite%') order by sqlite_master.rowid");
            MyDataTable described;
            for (int cont = 0; cont < dt.Rows.Count; cont++)
            {
                string name = dt.GC(cont, "name").ToString();
                // An empty id means the left join found no _MessageType row for this table.
                if (String.IsNullOrEmpty(dt.GC(cont, "id").ToString()))
                {
                    VDB.SQLExec("insert into _MessageType (cName,cTable) Values ('" + VDB.Escape(GetExPropery(name, "Caption")) + "','" + VDB.Escape(name) + "')");
                }
                // cName still reads empty in this row after the insert above, so a newly described
                // table also goes through the caption update.
                if (String.IsNullOrEmpty(dt.GC(cont, "cName").ToString()))
                {
                    string caption = GetExPropery(name, "Caption");
                    if (!String.IsNullOrEmpty(caption))
                    {
                        VDB.SQLExec("update _MessageType set cName = '" + VDB.Escape(caption) + "' where cTable='" + VDB.Escape(name) + "'");
                    }
                }
            }
            described = VDB.SQLExec("select * from _MessageType");
            if (described != null && dt != null)
            {
                for (int cont = 0; cont < described.Rows.Count; cont++)
                {
                    // Existence is tested with an in-memory Select on the joined result, not with
                    // a new query.
                    if (dt.Select("name = '" + described.GC(cont, "cTable").ToString() + "'").Length == 0)
                    {
                        VDB.SQLExec("delete from _MessageType where cTable='" + VDB.Escape(described.GC(cont, "cTable").ToString()) + "'");
                    }
                }
            }
            // Order matters: GetTablesDescriptors reads _SortedTableNames.
            _SortedTableNames = SortTableNames(GetAllTableNames());
            SortedTableNames = GetTablesDescriptors();
        }

        public static void CheckTriggers()
        {
            KillTriggers(null);
        }

        public static void KillTriggers(DBOperationCallBack callBack)
        {
            // Drops every trigger whose name starts with Dump_Trigger_ or Event_Trigger_, prefixes
            // of 13 and 14 characters, and reports {count, dropped} after each one.
            MyDataTable dt = VDB.SQLExec("select name from sqlite_master where type='trigger' and (substr(name,1,13)='Dump_Trigger_' or substr(name,1,14)='Event_Trigger_')");
            int[] handle = new int[2];
            if (dt != null && dt.Rows.Count > 0)
            {
                handle[0] = dt.Rows.Count;
                handle[1] = 0;
                if (callBack != null) callBack(handle);
                for (int cont = 0; cont < dt.Rows.Count; cont++)
                {
                    VDB.SQLExec("DROP TRIGGER " + dt.GC(cont, "name"));
                    handle[1]++;
                    if (callBack != null) callBack(handle);
                }
                return;
            }
            // With no triggers it reports {1, 1}, so a progress display still completes.
            handle[0] = 1;
            handle[1] = 1;
            if (callBack != null) callBack(handle);
        }
        #endregion Checking

        /// <summary>
        /// Обновляет данные в таблице по DiffGram
        /// </summary>
        /// <param name="mdt"></param>
        /// <param name="selectSQL"></param>
        /// <param name="Transaction"></param>
        public static bool UpdateData(MyDataTable mdt, string selectSQL, SqlTransaction Transaction)
        {
            // Writes the DataTable's changes back with a SqlDataAdapter whose commands
            // SqlCommandBuilder generates from selectSQL. Returns false on any error, and the
            // separate connection is disposed in every case.
            SqlConnection cn = new SqlConnection(sqlServer.ConnectionContext.SqlConnectionObject.ConnectionString);
            try
            {
                cn.Open();
                SqlDataAdapter sqlda = new SqlDataAdapter(selectSQL, sqlServer.ConnectionContext.SqlConnectionObject.ConnectionString);
                SqlCommandBuilder cb = new SqlCommandBuilder(sqlda);
                cb.DataAdapter = new SqlDataAdapter(selectSQL, cn);
                sqlda.UpdateCommand = cb.GetUpdateCommand();
                using (sqlda)
                {
                    sqlda.Update(mdt);
                    cb.Dispose();
                }
                return true;
            }
            catch 
            {
                return false;
            }
            finally
            {
                cn.Dispose();
            }
        }
    }
}
