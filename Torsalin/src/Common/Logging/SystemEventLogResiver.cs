/*
 * Sends log messages to the Windows event log and echoes them in colour to the console. AddWriter
 * creates or reuses an event source named by the prefix plus the writer's name and keeps one
 * EventLog per writer. Log filters messages by level, writes them through that EventLog, prints
 * them, and then notifies every registered listener. Messages from writers never passed to
 * AddWriter produce no output at all.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.Win32;

namespace Torsalin.Common.Logging
{
	/// <summary>
	/// Структура записей системного журнала событий
	/// event id
	/// 100001 - 100999 - Сервер терминалов
	/// 101001 - 101999 - Сервер приложений
	/// 102001 - 102999 - Модуль архива
	/// категории событий
	/// 0 - None
	/// 9 -  Database 
	/// 10 - Network 
	/// 11 - Query 
	/// 12 - Protocol 
	/// 13 - System 
	/// 14 - Configuration 
	/// 15 - Configuration Connection
	/// 16 - Archive
	/// 17 - ADO
	/// 19 - Hls
	/// 
	/// 
	/// </summary>
	public class SystemEventLogResiver : ILogResiver
	{
		private bool disposed;
		
		/// <summary>
		/// These defaults are set in the constructor and can be replaced through the JournalName
		/// and JournalPrefix properties before writers are added.
		/// </summary>
		private const string defaultJournalName="TorsalinApplicationServerLog";
		private const string defaultJournalPrefix="AS.";

		/// <summary>
		/// Наблюдатели
		/// </summary>
		private Hashtable listeners=null;
		/// <summary>
		/// Keyed by the writer object itself, with each writer's EventLog as the value.
		/// </summary>
		public Hashtable writers=null;

		~SystemEventLogResiver()
		{
			Dispose(false);
		}


		public SystemEventLogResiver()
		{
			listeners=new Hashtable();
			writers=new Hashtable();
			this.JournalName=defaultJournalName;
			this.JournalPrefix=defaultJournalPrefix;
			this.LoggingLevel=LoggingLevel.Info;
		}

		#region ILogResiver Members	
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only an explicit Dispose call releases the EventLog instances. The finalizer path just
		/// sets the flag, and errors during cleanup are ignored.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if(!disposed)
			{
				if (disposing)
				{
					//Clean up managed objects
					try
					{
						foreach(System.Diagnostics.EventLog v in writers.Values)
						{
							v.Dispose();
						}
						writers.Clear();
					}
					catch(System.Exception)
					{}
				}
				disposed=true;
			}
		}


		public string Name{get;set;}
		public LoggingLevel LoggingLevel{get;set;}
		public string	 Description{get;set;}
		public string JournalName{get;set;}
		public string JournalPrefix{get;set;}

		/// <summary>
		/// A writer that is already present is ignored, so calling this again does not create a
		/// second EventLog.
		/// </summary>
		public void AddWriter(ILogWriter writer)
		{
			if(!writers.ContainsKey(writer))
			{
				// With the default prefix, a writer named "Net" gets the source "AS.Net".
				string journalName=this.JournalPrefix+writer.Name;
				try
				{
                    bool sourceExists=false;
                    try
                    {
                        // SourceExists throws SecurityException when the process cannot read every
                        // log, so the source is treated as absent and creation is attempted.
                        sourceExists=EventLog.SourceExists(journalName);
                    }
                    catch(System.Security.SecurityException)
                    {
                        sourceExists=false;
                    }
						
					if(!sourceExists)
					{
						// The source goes into the log named by JournalName. A Retention value of
						// 0 is then written to that log's registry key only if the log is still
						// not reported as existing.
						EventLog.CreateEventSource(journalName,this.JournalName);
						if(!EventLog.Exists(this.JournalName))
						{
							try
							{
								RegistryKey key= Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\EventLog\"+this.JournalName,true);
								key.SetValue("Retention",0);
								key.Close();
							}
							catch{}
						}
					}
                }
				catch(System.Security.SecurityException)
				{}
                catch(System.Exception)
                {
                    throw;
                }

                // The EventLog is added even when a SecurityException stopped the source from
                // being created.
                writers.Add(writer,new EventLog(this.JournalName,".",journalName));
            }
		}

		public void RemoveWriter(ILogWriter writer)
		{
			if(writers.ContainsKey(writer))
			{
			}
		}

		public void AddListener(ILogListener listener)
		{
			if(!listeners.ContainsKey(listener.Name))
			{
				listeners.Add(listener.Name,listener);
			}
		}

		public void RemoveListener(ILogListener listener)
		{
			listeners.Remove(listener.Name);
		}


		/// <summary>
		/// A message is dropped when this receiver's level is greater than the message's level.
		/// </summary>
		public void Log(ILogWriter writer, object message, LoggingLevel loggingLevel, int eventID)
		{
			if(this.LoggingLevel>loggingLevel)
				return;

			// The console colour is saved first so that the finally block can restore it even if
			// writing throws.
			ConsoleColor normal =Console.ForegroundColor;
			try
			{
				EventLog eventLog=(EventLog)this.writers[writer];
                // Listeners are notified only for writers that have an EventLog. Any exception,
                // including one thrown by a listener, is swallowed.
                if(eventLog!=null)
				{
                    eventLog.WriteEntry(message.ToString(),GetEventLogEntryType(loggingLevel),eventID);
				    switch(loggingLevel)
				    {
				        case LoggingLevel.Debug:
					        Console.ForegroundColor = ConsoleColor.Gray;
					        Console.WriteLine(String.Format("{0}: {1}",writer.Name,message.ToString()));
					        break;
				        case LoggingLevel.Info:
					        Console.ForegroundColor = ConsoleColor.Green;
					        Console.WriteLine(String.Format("{0}: {1}",writer.Name,message.ToString()));
					        break;
				        case LoggingLevel.Warning:
					        Console.ForegroundColor = ConsoleColor.Yellow;
					        Console.WriteLine(String.Format("{0}.Warn: {1}",writer.Name,message.ToString()));
					        break;
				        case LoggingLevel.Error:
					        Console.ForegroundColor = ConsoleColor.Red;
					        Console.WriteLine(String.Format("{0}.Error: {1}",writer.Name,message.ToString()));
					        break;
				    }

                    // Оповестим наблюдателей
                    foreach(System.Object o in this.listeners.Values)
                    {
                        ((ILogListener)o).NewMessage(writer.Name,loggingLevel,message);
                    }
				}
			}
            catch(System.Exception)
            {}
			finally
			{
				Console.ForegroundColor = normal;
			}
		}

		/// <summary>
		/// Debug and Info both map to Information, as does any other level value that is not
		/// listed.
		/// </summary>
		private System.Diagnostics.EventLogEntryType GetEventLogEntryType(LoggingLevel loggingLevel)
		{
			EventLogEntryType type=EventLogEntryType.Information;
				switch(loggingLevel)
				{
					case LoggingLevel.Debug:
					case LoggingLevel.Info:
        				type=EventLogEntryType.Information;
						break;
					case LoggingLevel.Warning:
        				type=EventLogEntryType.Warning;
						break;
					case LoggingLevel.Error:
						type=EventLogEntryType.Error;
						break;
				}
			return type;
		}
		#endregion
	}
}
