using System;
namespace Torsalin.Common.Logging
{
	/// <summary>
	/// Create and maintain of loggers and writers for them
	/// </summary>
	public class LogManager
	{
		/// <summary>
		/// Flag of a complete of configuration of logging
		/// </summary>
		internal static bool isConfigured = false;
		/// <summary>
		/// Logging configuration
		/// </summary>
		internal static LoggerConfiguration loggerConfiguration = null;
		/// <summary>
		/// Instances of loggers
		/// </summary>
		internal static System.Collections.Hashtable logWriters = new System.Collections.Hashtable();
		/// <summary>
		/// Instances of log resivers
		/// </summary>
		internal static System.Collections.Hashtable logResivers = new System.Collections.Hashtable();
		/// <summary>
		/// Name of the default log resicer
		/// </summary>
		private const string defaultLogResiverName = "DefaultLog";
		/// <summary>
		/// Description of the default log resicer
		/// </summary>
		private const string defaultLogResiverDescription = "Default log base on system event log.";
		/// <summary>
		/// Default log resiver
		/// </summary>
		private static ILogResiver defaultLogResiver = null;
		/// <summary>
		/// Serialized view of the active logging configuration. Reads return null until the setter
		/// has completed once; the setter may run only once per process.
		/// </summary>
		public static System.Xml.XmlElement Configuration
		{
			get
			{
                System.Xml.XmlElement retValue = null;
				if (isConfigured && loggerConfiguration != null)
				{
                    retValue = LoggerConfigurationParser.Write(loggerConfiguration);
				}
				return retValue;
			}
			set
			{
				// The whole reconfiguration runs under the writers lock so that GetLogWriter
				// cannot add a writer while receivers and writers are being rebuilt.
				lock(logWriters.SyncRoot)
				{
					// Configuration is one-shot: a second assignment throws instead of merging, so
					// later changes must go through the Set...loggingLevel methods.
					if (isConfigured)
						throw new LoggerException("Менджер журналирования уже сконфигурирован.");
					loggerConfiguration = LoggerConfigurationParser.Parse(value);
					// A default receiver that existed before configuration means writers were
					// created on demand and bound to it; those writers must be re-pointed after
					// the new receivers exist.
					bool bCheckDefLogger = false;
					if(defaultLogResiver!=null)
					{
						// Clearing the default lets CreateLogResiver promote the first receiver
						// marked DefaultResiver; only when none is marked does
						// CreateDefaultLogResiver fall back to the system event log.
						defaultLogResiver = null;
						bCheckDefLogger = true;
					}
					foreach(LogResiverInfo logResiverInfo in loggerConfiguration.LogResivers.Values)
					{
						ILogResiver logResiver = CreateLogResiver(logResiverInfo);
						// A receiver with the same name as an existing one replaces it in the
						// table; duplicate names in the configuration keep the last one created.
						logResivers[logResiver.Name] = logResiver;
					}
					if(defaultLogResiver==null)
					{
						CreateDefaultLogResiver();
					}
					// Writers created before configuration and not named in it get the new default
					// receiver at Info level, so their messages still reach a receiver.
					if(bCheckDefLogger)
					{
						foreach(ILogWriter logWriter in logWriters.Values)
						{
							if(!loggerConfiguration.LogWriters.Contains(logWriter.Name))
							{
								System.Collections.Generic.IList<LogResiverRef> refs = new System.Collections.Generic.List<LogResiverRef>();
								LogResiverRef logResiverRef = new LogResiverRef(defaultLogResiver, LoggingLevel.Info);
								refs.Add(logResiverRef);
								logWriter.LogResivers = refs;
							}
						}
					}
					// Receivers are already registered at this point, because writers resolve
					// their receiver references by name from logResivers.
					foreach(LogWriterInfo logWriterInfo in loggerConfiguration.LogWriters.Values)
					{
						ILogWriter logWriter = (ILogWriter)logWriters[logWriterInfo.Name];
						if(logWriter==null)
						{
							logWriter=CreateLogWriter(logWriterInfo);
							logWriters[logWriter.Name]=logWriter;
						}
						else
							UpdateLogWriter(logWriter, logWriterInfo);
					}
					// Set last, so a parse or creation failure above leaves the manager
					// unconfigured and the setter can be called again.
					isConfigured = true;
				}
			}
		}
				/// <summary>
		/// Return logging level for writer by source name
		/// </summary>
		public static LoggingLevel GetWriterloggingLevel(string sourceName)
		{
			// An unknown source name yields Info, the same level a writer created on demand starts
			// with.
			LoggingLevel retValue = LoggingLevel.Info;
			lock(logWriters.SyncRoot)
			{
				ILogWriter logWriter = (ILogWriter)logWriters[sourceName];
				if(logWriter!=null)
					retValue = logWriter.LoggingLevel;
			}
			return retValue;
		}
		/// <summary>
		/// Change logging level for writer by source name
		/// </summary>
		public static void SetWriterloggingLevel(string writerName, LoggingLevel loggingLevel)
		{
			lock(logWriters.SyncRoot)
			{
				ILogWriter logWriter = (ILogWriter)logWriters[writerName];
				if(logWriter!=null)
				{
					logWriter.LoggingLevel = loggingLevel;
					UpdateWriterConfiguration(logWriter);
				}
			}
		}
		/// <summary>
		/// Return logging level for resiver by name
		/// </summary>
		public static LoggingLevel GetResiverloggingLevel(string logResiverName)
		{
			LoggingLevel retValue = LoggingLevel.Info;
			lock(logResivers.SyncRoot)
			{
				ILogResiver logResiver = (ILogResiver)logResivers[logResiverName];
				if(logResiver!=null)
					retValue = logResiver.LoggingLevel;
			}
			return retValue;
		}
		/// <summary>
		/// Change logging level for resiver by name
		/// </summary>
		public static void SetResiverloggingLevel(string logResiverName, LoggingLevel loggingLevel)
		{
			// This locks the writers table, not the receivers table, while reading logResivers;
			// GetResiverloggingLevel locks the receivers table.
			lock(logWriters.SyncRoot)
			{
				ILogResiver logResiver = (ILogResiver)logResivers[logResiverName];
				if(logResiver!=null)
				{
					logResiver.LoggingLevel = loggingLevel;
					UpdateWriterConfiguration(logResiver);
				}
			}
		}
		/// <summary>
		/// Return list of log writers which initialized at this moment
		/// </summary>
		public static System.Collections.Generic.IList<ILogWriter> LogWriters
		{
			get
			{
				// Copies are returned so callers can enumerate without holding the lock or seeing
				// concurrent additions.
				System.Collections.Generic.List<ILogWriter> retValue = new System.Collections.Generic.List<ILogWriter>();
				lock(logWriters.SyncRoot)
				{
					foreach(ILogWriter writer in logWriters.Values)
						retValue.Add(writer);
				}
				return retValue;
			}
		}
		/// <summary>
		/// Return list of log resivers which initialized at this moment
		/// </summary>
		public static System.Collections.Generic.IList<ILogResiver> LogResivers
		{
			get
			{
				System.Collections.Generic.List<ILogResiver> retValue = new System.Collections.Generic.List<ILogResiver>();
				lock(logResivers.SyncRoot)
				{
					foreach(ILogResiver resiver in logResivers.Values)
						retValue.Add(resiver);
				}
				return retValue;
			}
		}
		public static bool IsConfigured
		{
			get { return isConfigured; }
		}
				/// <summary>
		/// Trying to create log writer by specified configuration
		/// </summary>
		internal static ILogWriter CreateLogWriter(LogWriterInfo logWriterInfo)
		{
			ILogWriter logWriter = null;
			try
			{
				logWriter = new LogWriter(logWriterInfo.Name,logWriterInfo.LoggingLevel);
				System.Collections.Generic.List<LogResiverRef> resivers = new System.Collections.Generic.List<LogResiverRef>();
				foreach(LogResiverRefInfo logResiverRefInfo in logWriterInfo.LogResivers)
				{
					// A reference to a receiver name missing from logResivers yields a null
					// receiver here, which fails later when LogWriter.LogResivers calls AddWriter
					// on it, and is wrapped below.
					LogResiverRef logResiverRef = new LogResiverRef((ILogResiver)logResivers[logResiverRefInfo.LogResiver.Name], logResiverRefInfo.LoggingLevel);
					resivers.Add(logResiverRef);
				}
				logWriter.LogResivers = resivers;
			}
			catch(System.Exception exp)
			{
				throw new LoggerException(
					string.Format("Ошибка. Не удаётся инициализировать писателя собщений '{0}'.", logWriterInfo.Name),
					exp);
			}
			return logWriter;
		}
		/// <summary>
		/// Trying to update log writer by specified configuration
		/// </summary>
		internal static void UpdateLogWriter(ILogWriter logWriter, LogWriterInfo logWriterInfo)
		{
			try
			{
				logWriter.LoggingLevel = logWriterInfo.LoggingLevel;
				System.Collections.Generic.List<LogResiverRef> resivers = new System.Collections.Generic.List<LogResiverRef>();
				foreach(LogResiverRefInfo logResiverRefInfo in logWriterInfo.LogResivers)
				{
					LogResiverRef logResiverRef = new LogResiverRef((ILogResiver)logResivers[logResiverRefInfo.LogResiver.Name], logResiverRefInfo.LoggingLevel);
					resivers.Add(logResiverRef);
				}
				logWriter.LogResivers = resivers;
			}
			catch(System.Exception exp)
			{
				throw new LoggerException(
					string.Format("Ошибка. Не удаётся переконфигурировать писателя собщений '{0}'.", logWriterInfo.Name),
					exp);
			}
		}
		/// <summary>
		/// Trying to create log resiver by specified configuration
		/// </summary>
		internal static ILogResiver CreateLogResiver(LogResiverInfo logResiverInfo)
		{
			ILogResiver logResiver = null;
			try
			{
				// Receiver type is loaded by assembly and class name from configuration; any load,
				// type or cast failure is reported as a LoggerException naming the assembly and
				// class.
				logResiver = (ILogResiver)System.Activator.CreateInstance(System.AppDomain.CurrentDomain.Load(logResiverInfo.AssemblyName).GetType(logResiverInfo.ClassName));
				logResiver.Name = logResiverInfo.Name;
				logResiver.Description = logResiverInfo.Description;
				logResiver.JournalName = logResiverInfo.JournalName;
				logResiver.JournalPrefix = logResiverInfo.JournalPrefix;
				logResiver.LoggingLevel = logResiverInfo.LoggingLevel;
				// Only the first receiver flagged DefaultResiver becomes the default; later flags
				// are ignored.
				if(defaultLogResiver==null && logResiverInfo.DefaultResiver)
					defaultLogResiver = logResiver;
			}
			catch(System.Exception exp)
			{
				throw new LoggerException(
					string.Format("Ошибка. Не удаётся инициализировать получателя собщений '{1}' из сборки '{0}'.",
					logResiverInfo.AssemblyName,
					logResiverInfo.ClassName),
					exp);
			}
			return logResiver;
		}
		/// <summary>
		/// Return instance of log writer for spacified log source
		/// </summary>
		internal static ILogWriter GetLogWriter(string writerName)
		{
			ILogWriter logWriter = null;
			lock(logWriters.SyncRoot)
			{
				logWriter = (ILogWriter)logWriters[writerName];
				// Unknown sources get a fresh writer at Info bound only to the default receiver,
				// created here if needed, and are added to the configuration if it exists.
				if(logWriter==null)
				{
					logWriter = new LogWriter(writerName);
					System.Collections.Generic.IList<LogResiverRef> logResiverRefs = new System.Collections.Generic.List<LogResiverRef>();
					CreateDefaultLogResiver();
					LogResiverRef logResiverRef = new LogResiverRef(defaultLogResiver, defaultLogResiver.LoggingLevel);
					logResiverRefs.Add(logResiverRef);
					logWriter.LogResivers = logResiverRefs;
					logWriters.Add(writerName, logWriter);
					AddWriterConfiguration(logWriter);
				}
			}
			return logWriter;
		}
		/// <summary>
		/// Empty function
		/// </summary>
		internal static void ReturnLogWriter(string sourceName)
		{
			lock(logWriters.SyncRoot)
			{
				// Only looks the writer up; writers are never removed from the table.
				ILogWriter logSource = (ILogWriter)logWriters[sourceName];
			}
		}
		/// <summary>
		/// Create system defined log resiver
		/// </summary>
		private static LogResiverInfo CreateDefaultLogResiver()
		{
			// An existing receiver named DefaultLog is reused instead of creating a system event
			// log receiver.
			if(defaultLogResiver==null)
			{
				if(logResivers.ContainsKey(defaultLogResiverName))
					defaultLogResiver = (ILogResiver)logResivers[defaultLogResiverName];
				else
				{
					defaultLogResiver = new SystemEventLogResiver();
					defaultLogResiver.Name = defaultLogResiverName;
					defaultLogResiver.Description = defaultLogResiverDescription;
					logResivers.Add(defaultLogResiverName, defaultLogResiver);
				}
			}
			LogResiverInfo retValue = null;
			// Before configuration there is no configuration object to record the default receiver
			// in, so null is returned.
			if(loggerConfiguration!=null)
			{
				if(!loggerConfiguration.LogResivers.ContainsKey(defaultLogResiver.Name))
				{
					retValue = new LogResiverInfo();
					retValue.Name = defaultLogResiver.Name;
					retValue.Description = defaultLogResiver.Description;
					retValue.AssemblyName = defaultLogResiver.GetType().Assembly.FullName;
					retValue.ClassName = defaultLogResiver.GetType().FullName;
					retValue.DefaultResiver = true;
					retValue.JournalName = defaultLogResiver.JournalName;
					retValue.JournalPrefix = defaultLogResiver.JournalPrefix;
					// A default receiver added to the configuration this way is recorded at Debug
					// level.
					retValue.LoggingLevel = LoggingLevel.Debug;
					loggerConfiguration.LogResivers.Add(retValue.Name, retValue);
				}
				else
				{
					retValue = (LogResiverInfo)loggerConfiguration.LogResivers[defaultLogResiver.Name];
				}
			}
			return retValue;
		}
		/// <summary>
		/// Update writer configuration from it instance
		/// </summary>
		private static void UpdateWriterConfiguration(ILogWriter logWriter)
		{
			if(logWriter==null || loggerConfiguration==null)
				return;
			if(loggerConfiguration.LogWriters.Contains(logWriter.Name))
			{
				((LogWriterInfo)loggerConfiguration.LogWriters[logWriter.Name]).LoggingLevel = logWriter.LoggingLevel;
			}
		}
		/// <summary>
		/// Update resiver configuration from it instance
		/// </summary>
		private static void UpdateWriterConfiguration(ILogResiver logResiver)
		{
			if(logResiver==null || loggerConfiguration==null)
				return;
			if(loggerConfiguration.LogResivers.Contains(logResiver.Name))
			{
				((LogResiverInfo)loggerConfiguration.LogResivers[logResiver.Name]).LoggingLevel = logResiver.LoggingLevel;
			}
		}
		/// <summary>
		/// Add new writer to the configuration, if it's configured
		/// </summary>
		private static void AddWriterConfiguration(ILogWriter logWriter)
		{
			// Writers created before configuration are not recorded; they are later re-pointed by
			// the Configuration setter instead.
			if(!IsConfigured)
				return;
			try
			{
				LogWriterInfo logWriterInfo = new LogWriterInfo();
				logWriterInfo.Name = logWriter.Name;
				logWriterInfo.LoggingLevel = logWriter.LoggingLevel;
				System.Collections.Generic.IList<LogResiverRefInfo> logResiverRefs = new System.Collections.Generic.List<LogResiverRefInfo>();
				foreach(LogResiverRef logResiverRef in logWriter.LogResivers)
				{
					// Receivers absent from the configuration are dropped from the recorded
					// writer, so the serialized configuration can list fewer receivers than the
					// live writer has.
					if(loggerConfiguration.LogResivers.Contains(logResiverRef.LogResiver.Name))
					{
						LogResiverInfo logResiverInfo = (LogResiverInfo)loggerConfiguration.LogResivers[logResiverRef.LogResiver.Name];
						LogResiverRefInfo logResiverRefInfo = new LogResiverRefInfo();
						logResiverRefInfo.LogResiver = logResiverInfo;
						logResiverRefInfo.LoggingLevel = logResiverRef.LoggingLevel;
						logResiverRefs.Add(logResiverRefInfo);
					}
				}
				logWriterInfo.LogResivers = logResiverRefs;
				loggerConfiguration.LogWriters.Add(logWriterInfo.Name, logWriterInfo);
			}
			catch(System.Exception)
			{
				throw;
			}
		}
	}
}
