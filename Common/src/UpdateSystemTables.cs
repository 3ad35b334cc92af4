/*
 * Brings a database's common schema up to the newest version by running, in order, every upgrade
 * step listed after the version the database reports. CheckDBVersion reads CommonDBVersion, finds
 * that row in the version table and calls each later step. Each step sends its SQL through VDB,
 * mostly splitting a script into batches at lines that begin with go, and most steps then store
 * their own version number. Most steps from 1.8 upward open a VDB transaction and roll back after
 * a failed statement. Errors they record go into the shared static Exceptions list, which
 * IsThereErrors and WriteExcLogFile read and which is cleared at the start of each check.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using DataBaseSQLite;
using Interfaces;

namespace Common
{
	/// <summary>
	/// All members are static, so the version table, the error list and the pre-update version are
	/// shared by every caller in the process.
	/// </summary>
	public class UpdateSystemTables
	{
		/// <summary>
		/// Each row pairs a version string with the step that brings the schema to that version.
		/// Rows must stay in ascending order because CheckDBVersion runs every row after the
		/// matching one, top to bottom. The 1.0 row does nothing and only marks the starting point.
		/// A new step belongs at the end, with its version in column 0.
		/// </summary>
		private static object[,] TableFunctions = new object[,]
            {
                {"1.0", new SimpleDelegate(NullFunction)},
                {"1.1", new SimpleDelegate(Version11)},
                {"1.2", new SimpleDelegate(Version12)},
                {"1.3", new SimpleDelegate(Version13)},
                {"1.4", new SimpleDelegate(Version14)},
                {"1.5", new SimpleDelegate(Version15)},
                {"1.6", new SimpleDelegate(Version16)},
                {"1.7", new SimpleDelegate(Version17)},
                {"1.8", new SimpleDelegate(Version18)},
                {"1.9", new SimpleDelegate(Version19)},
                {"2.0", new SimpleDelegate(Version20)},
                {"2.1", new SimpleDelegate(Version21)},
                {"2.2", new SimpleDelegate(Version22)},
                {"2.3", new SimpleDelegate(Version23)},
                {"2.4", new SimpleDelegate(Version24)},
                {"2.5", new SimpleDelegate(Version25)},
                {"2.6", new SimpleDelegate(Version26)},
                {"2.7", new SimpleDelegate(Version27)},
                {"2.8", new SimpleDelegate(Version28)},
                {"2.9", new SimpleDelegate(Version29)}
            };

		/// <summary>
		/// Set by CheckDBVersion to the version read before any step runs; the steps overwrite the
		/// stored value, while this keeps the starting point.
		/// </summary>
		private static string DbVersionBeforeUpdate = null;		

		/// <summary>
		/// Holds the database errors recorded during one CheckDBVersion run.
		/// </summary>
		private static Collection<Exception> Exceptions = new Collection<Exception>();

        public static bool CheckDBVersion()
        {
			// Clearing first means errors from an earlier call never make this run report failure.
			Exceptions.Clear();
			
            // получаем текущую версию БД из параметров системы  
            string SVers  = DataBaseSQLite.VDB.GetSystemValue("CommonDBVersion", "1.0");
			
			// A database with no CommonDBVersion value reads as 1.0, which matches the first row,
			// so every step from 1.1 on runs.
			DbVersionBeforeUpdate = SVers;
						
			// With a bad connection or a pending VDB error no step runs, and since the list was
			// just cleared the method returns false.
			if (VDB.IsConnectionOK && !VDB.isError())
			{				
	            // HitFlag turns on at the row equal to the stored version; that row itself is
	            // skipped, since its changes are already present.
	            bool HitFlag = false;
	            // Example: a stored 2.7 matches the row at index 17, so the loop then calls
	            // Version28 and Version29. A stored 2.9 matches the last row, and no step runs
	            // after it.
	            for (int TableNum = 0; TableNum <= TableFunctions.GetUpperBound(0); TableNum++)
	            {
	                // Steps run in table order, and each one writes its own version number. A
	                // step that logs an error stops the later steps.
	                if (HitFlag)
	                {
	                    ((SimpleDelegate)TableFunctions[TableNum, 1])();
	                    if (IsThereErrors)
	                        break;
	                }
	                else
	                {
	                    // Comparison is by exact text, so a value with extra spaces or a form such
	                    // as 2.90 never sets HitFlag, and then no step runs at all.
	                    if (SVers == TableFunctions[TableNum, 0].ToString())
	                    {
	                        HitFlag = true;
	                    }
	                }
	            }				
			}
			
			// Steps 1.2 to 1.7 count their failures locally and never add them to the list, so this
			// can be false even after a failed statement there.
			return IsThereErrors;
        }

        /// <summary>
        /// Steps 1.9 and up, and 1.8 in its final check, record failed statements through here;
        /// Version11 adds to the list directly.
        /// </summary>
        private static void LogException(Exception ex)
        {
            Exceptions.Add(ex);
        }

        /// <summary>
        /// True once any exception is in the list for the current run; CheckDBVersion returns this
        /// value, so true means failure.
        /// </summary>
        public static bool IsThereErrors
        {
            // Only entries added to Exceptions count here, and steps 1.2 to 1.7 add none.
            get { return Exceptions.Count > 0; }
        }

        /// <summary>
        /// Appends one block per recorded exception to the file named by fname: a timestamp line,
        /// the exception message and a separator line. DateTime.Now is read for each block, so it
        /// gives the time of writing, not of the failure. Only Message is written, with no stack
        /// trace or inner exception.
        /// </summary>
        public static void WriteExcLogFile(string fname)
        {
            var Str = new StringBuilder();
            foreach (var exc in Exceptions)
            {
                Str.AppendLine("[" + DateTime.Now + "] ----------------------------------------");
                Str.AppendLine(exc.Message);
                Str.AppendLine(" \\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\ ");
            }

            // AppendAllText adds to an existing file rather than replacing it, so reports from
            // several runs accumulate; with an empty list the appended text is empty.
            File.AppendAllText(fname, Str.ToString());
        }

        // Нет ничего
        private static void NullFunction()
        {
        }

        // Изменение схемы БД для версии 2.9
		private static void Version29()
        {
			string sql = "";
			
			// The column is added only when _QueueChannel exists; otherwise sql stays empty and
			// the step only records version 2.9.
			if (VDB.CheckTableExist("_QueueChannel"))
			{
				sql = @"
ALTER TABLE _QueueChannel ADD	ChangedFields xml NULL
";
			}
			
			// res counts statements that failed; any non-zero count rolls back the whole step.
			int res = 0;
			//
            VDB.begin();
			//
			if (sql != "")
			{
	            // Splitting on a newline followed by go in any letter case turns a script into
	            // separate batches, since go is a tool separator and not SQL. With Windows line
	            // endings the match still works because the newline follows the carriage return.
	            // RemoveEmptyEntries drops the empty piece after a trailing go.
	            foreach (string s in sql
	                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"}, StringSplitOptions.RemoveEmptyEntries))
	            {
	                VDB.SQLExec(s);
	                // getLastError is checked after every statement; an error recorded here makes
	                // CheckDBVersion stop before the following steps.
	                if (VDB.getLastError() != null)
	                {
	                    LogException(VDB.getLastError());
	                    ++res;
	                }
	            }
			}
			//
			VDB.SQLExec("update _SystemValues set Value='2.9' where Name='CommonDBVersion'");

            // The version update above is sent after begin and before this decision, so it is
            // committed or rolled back together with the schema change.
            if (res > 0)
                VDB.rollback();
            else
                VDB.commit();
        }
        
        
        // Изменение схемы БД для версии 2.8
		private static void Version28()
        {
			string sql = "";
			
			// Both tables must exist, and the single & evaluates both checks even when the first
			// is false; if either is missing only the version write runs.
			if (VDB.CheckTableExist("_DataOwner") & VDB.CheckTableExist("_RecievedDataCopy"))
			{
				// The Go line splits this into two batches: the first ALTER alone, then the second
				// ALTER with the two updates. The updates refer to the Name column, so the ALTER
				// that adds it must finish in an earlier batch.
				sql = @"
ALTER TABLE _DataOwner ADD [Name] varchar(50) NULL
Go
ALTER TABLE _RecievedDataCopy ADD Parameter varchar(50) NULL

update _DataOwner set Name='lvo' where cColumnName1='cod_leshoz'
update _DataOwner set Name='ao' where cColumnName1='alo_bzo'
";
			}
			
			int res = 0;
			//
            VDB.begin();
			//
			if (sql != "")
			{
	            foreach (string s in sql
	                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"}, StringSplitOptions.RemoveEmptyEntries))
	            {
	                VDB.SQLExec(s);
	                if (VDB.getLastError() != null)
	                {
	                    LogException(VDB.getLastError());
	                    ++res;
	                }
	            }
			}
			//
			VDB.SQLExec("update _SystemValues set Value='2.8' where Name='CommonDBVersion'");

            // Any failed batch rolls back both ALTERs, the updates and the version write together.
            if (res > 0)
                VDB.rollback();
            else
                VDB.commit();
        }
        
        
		// Изменение схемы БД для версии 2.7
		private static void Version27()
        {
			string sql = "";
			
			if (VDB.CheckTableExist("gpsPoint"))
			{
				// Each column is looked up in the schema table before it is added, so running the
				// step on a partly upgraded table adds only what is missing.
				if (VDB.GetSchemaTable("gpsPoint").Select("ColumnName='dEdit'").Length == 0)
				{
					sql = @"ALTER TABLE gpsPoint ADD
[dEdit] [datetime] NULL
";
				}

				if (VDB.GetSchemaTable("gpsPoint").Select("ColumnName='Mileage'").Length == 0)
				{
					// Appended without a go separator, so when both columns are missing the two
					// ALTER statements go to the server as one batch.
					sql = sql + @"ALTER TABLE gpsPoint ADD
[Mileage] [decimal](7, 1) NULL
";
				}
			}
			
			int res = 0;
			//
            VDB.begin();
			//
			if (sql != "")
			{
	            foreach (string s in sql
	                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"}, StringSplitOptions.RemoveEmptyEntries))
	            {
	                VDB.SQLExec(s);
	                if (VDB.getLastError() != null)
	                {
	                    LogException(VDB.getLastError());
	                    ++res;
	                }
	            }
			}
			//
			VDB.SQLExec("update _SystemValues set Value='2.7' where Name='CommonDBVersion'");

            if (res > 0)
                VDB.rollback();
            else
                VDB.commit();
        }
        
		// Изменение схемы БД для версии 2.6
		private static void Version26()
        {
			string sql = "";
			
			if (VDB.CheckTableExist("gpsEvent"))
			{
				// В таблицу gpsEvent нужно добавить столбцы:
				if (VDB.GetSchemaTable("gpsEvent").Select("ColumnName='TextValue'").Length == 0)
				{
					// Existing rows receive an empty string through the named default constraint,
					// which lets the new column be NOT NULL.
					sql = @"ALTER TABLE gpsEvent ADD
TextValue varchar(MAX) NOT NULL CONSTRAINT DF_gpsEvent_Value DEFAULT ''
go
";
				}
			}
			
			if (VDB.CheckTableExist("gpsLogicalEventType"))
			{
				// В таблице gpsLogicalEventType нужно добавить следующую запись:
				if (VDB.getValueByWhere("cName", "id='Mark'", "gpsLogicalEventType")==null)
				{
					sql = sql + @"INSERT INTO [gpsLogicalEventType] ([id] ,[cName] ,[lAct])
VALUES ('Mark', 'Метка', 1)";
				}
			}
			
			// Unlike its neighbours, this step opens a transaction only when there is SQL to run;
			// with nothing to change it writes version 2.6 outside any transaction.
			if (sql != "")
			{
	            var cmdtexts = sql.Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
	                                 StringSplitOptions.RemoveEmptyEntries);
	            var err = 0;
	            VDB.begin();
	            foreach (var cmdtext in cmdtexts)
	            {
	                VDB.SQLExec(cmdtext);
	                if (VDB.getLastError() != null)
	                {
	                    LogException(VDB.getLastError());
	                    ++err;
	                }
	            }

	            VDB.SQLExec("update _SystemValues set Value='2.6' where Name='CommonDBVersion'");

	            if (err > 0)
	                VDB.rollback();
	            else
	                VDB.commit();
			}
			else
				VDB.SQLExec("update _SystemValues set Value='2.6' where Name='CommonDBVersion'");
        }

		// Изменение схемы БД для версии 2.5
		private static void Version25()
        {
			string sql = "";
			
			// Date is NOT NULL with a getdate() default, so rows already in the table receive the
			// time of the upgrade.
			if (VDB.CheckTableExist("_DataEvent"))
			{
				// В таблицу _DataEvent нужно добавить столбцы:
				// ExtraData, Date
				sql = sql + @"ALTER TABLE _DataEvent ADD ExtraData xml NULL
Go
            ALTER TABLE _DataEvent ADD
	            Date datetime NOT NULL CONSTRAINT DF__DataEvent_Date DEFAULT getdate()
";
			}

            // When _DataEvent is missing sql is empty, the split yields no commands, and the
            // transaction holds only the version write.
            var cmdtexts = sql.Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                                 StringSplitOptions.RemoveEmptyEntries);
            var err = 0;
            VDB.begin();
            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    LogException(VDB.getLastError());
                    ++err;
                }
            }

            VDB.SQLExec("update _SystemValues set Value='2.5' where Name='CommonDBVersion'");

            if (err > 0)
                VDB.rollback();
            else
                VDB.commit();
        }
        
		// Изменение схемы БД для версии 2.4
		//   При обновлении схемы добавляет новую группу абонентов,
		//   согласно задаче M0080230 - Дубликаты отчитывающихся абонентов в списке сообщений
        private static void Version24()
        {
			string sql = "";
			
			// IDENTITY_INSERT is switched on so group 43 can be inserted with an explicit id,
			// taking its image from group 9 and naming 9 as its parent. The script is split
			// because CREATE FUNCTION must open its batch and the insert uses ParentId only after
			// the ALTER that adds it has run. The function walks ParentId links upward from an
			// abonent's own group, returning that group and each ancestor.
			if (VDB.CheckTableExist("_AbonentGroup"))
			{
				// И добавляем группу
				sql = sql + @"
ALTER TABLE _AbonentGroup ADD ParentId tinyint NULL

Go

SET IDENTITY_INSERT _AbonentGroup ON

INSERT INTO [_AbonentGroup]
		   (id
		   ,[cName]
		   ,[bMoving]
		   ,[imgImage], ParentId)
	 select 43, 'Стационарные. Отчитывающиеся', 0, (select imgImage from [_AbonentGroup] where id = 9), 9

SET IDENTITY_INSERT _AbonentGroup OFF

GO

--ALTER TABLE _AbonentGroup ADD CONSTRAINT
--	FK__AbonentGroup__AbonentGroup FOREIGN KEY
--	(
--	ParentId
--	) REFERENCES _AbonentGroup
--	(
--	id
--	) ON UPDATE  no action
--	 ON DELETE   no action

Go

INSERT INTO _MessageTypeAbonent
           ([nMsgType]
           ,[nAbonentGroup]
           ,[cSendParent]
           ,id)
     VALUES
           (1
           ,43
           ,'03033'
           ,'" + cGuid.Guid() + @"')

Go

CREATE FUNCTION GetAbonentInheritanceGroup 
(	
	@abId char(10)
)
RETURNS TABLE 
AS
RETURN 
(
	WITH AG (ParentId, id) AS
	(
		SELECT ParentId, id
		FROM _AbonentGroup
		WHERE id = (select nGroupId from _Abonent where id=@abId)
		UNION ALL
		SELECT e.ParentId, e.id
		FROM _AbonentGroup e
			INNER JOIN AG d
			ON e.id = d.ParentId
	)
	SELECT id
	FROM AG 
)
GO

";
			}
			
            // One of the batches holds only commented-out lines; it is still passed to SQLExec as
            // its own command.
            var cmdtexts = sql.Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                                     StringSplitOptions.RemoveEmptyEntries);
            var err = 0;
            VDB.begin();
            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    LogException(VDB.getLastError());
                    ++err;
                }
            }

            VDB.SQLExec("update _SystemValues set Value='2.4' where Name='CommonDBVersion'");
			
            if (err > 0)
                VDB.rollback();
            else
                VDB.commit();
        }
        
		// Изменение схемы БД для версии 2.3
		//   При обновлении схемы добавляет типы операций в журнал,
        private static void Version23()
        {
            // Adds journal operation 20; the trailing GO leaves a whitespace-only piece after the
            // insert, which is also sent.
            var cmdtexts = (@"insert into _JournalOperation (id, cName) values (20, 'Выполнение экспорта')
GO
")
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);
            var err = 0;
            VDB.begin();
            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    LogException(VDB.getLastError());
                    ++err;
                }
            }

            // This and the steps below it store the version through SetSystemValue rather than an
            // update on _SystemValues, still before commit or rollback.
            VDB.SetSystemValue("CommonDBVersion", "2.3");

            if (err > 0)
                VDB.rollback();
            else
                VDB.commit();
        }
        
		// Изменение схемы БД для версии 2.2
		//   При обновлении схемы добавляет таблицу обновлений для сервера обновлений
        private static void Version22()
        {
            // A plain string with \ngo escapes, so the split yields two commands: drop UpdateFile
            // if it exists, then create it. The drop means any stored update files are discarded
            // whenever this step runs.
            var cmdtexts = ("if exists (select 1  from  sysobjects  where  id = object_id('UpdateFile')  and   type = 'U')  drop table UpdateFile \ngo  /*==============================================================*/  /* Table: UpdateFile                                            */  /*==============================================================*/  create table UpdateFile (  id                   int                  identity,  dDate                datetime             null,  cHashCode            varchar(32)          null,  cFileName            varchar(200)         null,  bData                image                null,  nDataLen             int                  null,   constraint PK_UPDATEFILE primary key (id),  constraint AK_FILENAMES_UPDATEFI unique (cFileName)  ) \ngo")
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);
            var err = 0;
            VDB.begin();
            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    LogException(VDB.getLastError());
                    ++err;
                }
            }

            VDB.SetSystemValue("CommonDBVersion", "2.2");

            if (err > 0)
                VDB.rollback();
            else
                VDB.commit();
        }

        private static void Version21()
        {
            // Here begin is called before the script is split; the order has no effect on the SQL
            // sent.
            VDB.begin();
            // The drop runs in its own batch before CREATE FUNCTION, so a rerun replaces the
            // function. ISNULLEN returns @Def for a null or zero-length @Str and @Str otherwise;
            // len ignores trailing spaces, so a string of only spaces also returns @Def.
            var cmdtexts = (@"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID('[dbo].ISNULLEN') AND type in ('FN', 'IF', 'TF', 'FS', 'FT'))
DROP FUNCTION [dbo].ISNULLEN
GO
CREATE FUNCTION ISNULLEN
(
	@Str varchar(max),
	@Def varchar(max)
)
RETURNS varchar(max)
AS
BEGIN
	if @Str is null
		return @Def
	else if len(@Str) = 0
		return @Def
	else return @Str
	return @Str
END
")
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);
            var err = 0;

            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    LogException(VDB.getLastError());
                    ++err;
                }
            }

            VDB.SetSystemValue("CommonDBVersion", "2.1");
            // The test is written the other way round from the steps above, with the same result:
            // commit only when no statement failed.
            if (err == 0)
                VDB.commit();
            else
                VDB.rollback();
        }

        // Изменение схемы БД для версии 2.0
        private static void Version20()
        {
            VDB.begin();
            // A single statement with no separator, so the split returns it as one command; it
            // sets the display name of the user with this fixed id.
            var cmdtexts = (@"update _Users set fio='Гость' where id='/AbtJA2@СБ'")
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);
            var err = 0;

            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    LogException(VDB.getLastError());
                    ++err;
                }
            }

            VDB.SetSystemValue("CommonDBVersion", "2.0");
            if (err == 0)
                VDB.commit();
            else
                VDB.rollback();
        }

        // Изменение схемы БД для версии 1.9
        private static void Version19()
        {
            VDB.begin();
            // The if not exists guard lets the creation pass on a database that already has
            // _JournalRecDiff; the updates that rename journal operations 1 to 3 form the second
            // batch.
            var cmdtexts = (@"if not exists(select * from sys.objects where name='_JournalRecDiff')
begin
CREATE TABLE [dbo].[_JournalRecDiff](
	[id_journal] [char](10) COLLATE Cyrillic_General_CI_AS NOT NULL,
	[nFieldID] [int] NOT NULL,
	[cOldValue] [text] COLLATE Cyrillic_General_CI_AS NULL,
	[cNewValue] [text] COLLATE Cyrillic_General_CI_AS NULL,
	[cOldValueType] [text] COLLATE Cyrillic_General_CI_AS NULL,
	[cNewValueType] [text] COLLATE Cyrillic_General_CI_AS NULL,
 CONSTRAINT [PK__JournalRecDiff] PRIMARY KEY CLUSTERED 
(
	[id_journal] ASC,
	[nFieldID] ASC
)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

end
GO
update _JournalOperation set cName = 'Добавление записи' where id =1
update _JournalOperation set cName = 'Изменение записи' where id =2
update _JournalOperation set cName = 'Удаление записи' where id =3
")
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);
            var err = 0;

            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    LogException(VDB.getLastError());
                    ++err;
                }
            }

            VDB.SetSystemValue("CommonDBVersion", "1.9");
            if (err == 0)
                VDB.commit();
            else
                VDB.rollback();
        }

        // Изменение схемы БД для версии 1.8
        private static void Version18()
        {
            VDB.begin();
            // The column rewrite happens only when LogSystem.Active is true; otherwise the empty
            // transaction is committed and 1.8 is not stored, though CheckDBVersion still goes on
            // to 1.9, which stores its own number.
            if (LogSystem.Active)
            {
                // cMsg is rebuilt by add, copy, drop and rename, each run only if the previous
                // statement left no error, so the column keeps its name and data but takes the
                // text type.
                VDB.SQLExec("ALTER TABLE _Journal ADD cMsg2 text NULL");
                if (!VDB.isError())
                {
                    VDB.SQLExec("update _Journal set cMsg2 = cMsg");
                    if (!VDB.isError())
                    {
                        VDB.SQLExec("ALTER TABLE _Journal DROP COLUMN cMsg");
                        if (!VDB.isError())
                        {
                            VDB.SQLExec("EXECUTE sp_rename N'dbo._Journal.cMsg2', N'cMsg', 'COLUMN' ");
                            if (!VDB.isError())
                            {
                                // The version is written and committed only when all four
                                // statements succeed.
                                VDB.SetSystemValue("CommonDBVersion", "1.8");
                                VDB.commit();
                            }
                        }
                    }
                }
            }
            else
            {
                VDB.commit();
            }
            // An error anywhere in the chain leaves the transaction uncommitted; it is recorded
            // and rolled back here, and the record stops CheckDBVersion.
            if (VDB.isError())
            {
                LogException(VDB.getLastError());
                VDB.rollback();
            }


        }

        // Изменение схемы БД для версии 1.7
        private static void Version17()
        {
            // No go separators, so the column add and the constraint drop are sent together as one
            // command.
            var cmdtexts = (@"ALTER TABLE _JournalRecDiff ADD
cOldValueType text NULL,
cNewValueType text NULL
ALTER TABLE _Journal DROP CONSTRAINT FK__Journal__Journal")
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);
            var err = 0;

            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    ++err;
                }
            }

            // With no transaction, the version is written whatever err holds, and statements that
            // succeeded stay applied.
            VDB.SetSystemValue("CommonDBVersion", "1.7");
        }

        // Изменение схемы БД для версии 1.6
        private static void Version16()
        {
            // Both inserts go as one command, since there is no go line; they add journal
            // operations 4 and 5.
            var cmdtexts = (@"insert into _JournalOperation( id, cName) Values (4, 'Открытие сессии')
insert into _JournalOperation( id, cName) Values (5, 'Закрытие сессии')
")
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);
            var err = 0;

            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    ++err;
                }
            }

            VDB.SetSystemValue("CommonDBVersion", "1.6");
        }

        // Изменение схемы БД для версии 1.5
        private static void Version15()
        {
            var cmdtexts = (@"ALTER TABLE _Journal ADD cSessionID char(10) NULL")
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);
            var err = 0;

            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    ++err;
                }
            }

            // One Hashtable carries both rows; the second assignments overwrite the same two keys
            // before the second insert. Neither InsertInto result is checked.
            var par = new Hashtable();
            par["id"] = "Data.Session.Start";
            par["cTemplate"] = "Работа с данными {cMessageType}";
            VDB.InsertInto("_JournalTemplate", ref par);

            par["id"] = "Data.Session.Stop";
            par["cTemplate"] = "Работа с данными {cMessageType} завершена";
            VDB.InsertInto("_JournalTemplate", ref par);

            VDB.SetSystemValue("CommonDBVersion", "1.5");
        }

        // Изменение схемы БД для версии 1.4
        private static void Version14()
        {
            // Creates _Settings keyed by set_id and cName, then adds cValueType in a second batch;
            // there is no existence check before CREATE TABLE.
            var cmdtexts = (@"
CREATE TABLE [dbo].[_Settings](
	[set_id] [char](10) COLLATE Cyrillic_General_CI_AS NOT NULL,
	[cName] [varchar](50) COLLATE Cyrillic_General_CI_AS NOT NULL,
	[cValue] [text] COLLATE Cyrillic_General_CI_AS NULL,
 CONSTRAINT [PK__Settings] PRIMARY KEY CLUSTERED 
(
	[set_id] ASC,
	[cName] ASC
)WITH (IGNORE_DUP_KEY = OFF) ON [PRIMARY]
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

GO
ALTER TABLE _Settings ADD cValueType varchar(50) NULL")
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);
            var err = 0;

            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    ++err;
                }
            }

            VDB.SetSystemValue("CommonDBVersion", "1.4");
        }

        // Изменение схемы БД для версии 1.3
        private static void Version13()
        {
            // Existing Updates rows get 0 in lCritical through the named default, which is what
            // allows NOT NULL here.
            var cmdtexts = (@"alter table Updates add lCritical bit NOT NULL CONSTRAINT DF_Updates_lCritical DEFAULT 0
")
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);
            var err = 0;

            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    ++err;
                }
            }

            VDB.SetSystemValue("CommonDBVersion", "1.3");
        }

        // Изменение схемы БД для версии 1.2
        private static void Version12()
        {
            // Dumper2.KillTriggers runs before _Changes is dropped; neither call is checked for
            // errors, and the version is stored regardless.
            Common.Dumper.Dumper2.KillTriggers(null);
            VDB.SQLExec("drop table _Changes");
            VDB.SetSystemValue("CommonDBVersion", "1.2");
        }

        // Изменение схемы БД для версии 1.1
        private static void Version11()
        {
            // A single ALTER with no separator, so the split returns it as one command.
            var cmdtexts = @"ALTER TABLE _Journal ADD cUserID char(10) NULL"
                .Split(new[] {"\ngo", "\nGO", "\ngO", "\nGo"},
                       StringSplitOptions.RemoveEmptyEntries);

            foreach (var cmdtext in cmdtexts)
            {
                VDB.SQLExec(cmdtext);
                if (VDB.getLastError() != null)
                {
                    // This step feeds errors into Exceptions and so into
                    // IsThereErrors.
                    Exceptions.Add(VDB.getLastError());
                }
            }

            // Stored even when the ALTER failed, but that failure is already in Exceptions and
            // stops CheckDBVersion before 1.2.
            VDB.SetSystemValue("CommonDBVersion", "1.1");
        }
    }
}
