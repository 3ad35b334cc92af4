/*
 * Each Logger wraps one log writer, which it obtains from LogManager by source name when
 * constructed and hands back to LogManager on Dispose or finalization. Every Debug, Info, Warning
 * and Error overload sends its message through one of the two Log methods with the matching level.
 * The overloads that take an exception fold it into the message text first.
 */
using System;
using System.Diagnostics;

namespace Torsalin.Common.Logging
{
	public class Logger
	{
		private string sourceName;
		private ILogWriter logWriter;
		private bool disposed;

		/// <summary>
		/// The writer is fetched once here, and every later call on this instance goes through it.
		/// </summary>
		public Logger(string sourceName)
		{
			this.sourceName=sourceName;
			this.logWriter=LogManager.GetLogWriter(sourceName);
		}

		~Logger()
		{
			Dispose(false);
		}

		#region IDisposable Members	
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// The disposed flag makes sure the writer is returned at most once, whether Dispose or the
		/// finalizer runs first.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if(!disposed)
			{
				LogManager.ReturnLogWriter(sourceName);
			}
			disposed=true;
		}
		#endregion
		/// <summary>
		/// Reads and writes go straight through to the writer's own level. A null writer throws
		/// here, unlike in Log, which skips the call.
		/// </summary>
		public LoggingLevel LoggingLevel{get{return logWriter.LoggingLevel;}set{logWriter.LoggingLevel=value;}}

		public void Debug(string message, int eventID = 0)
		{
			this.Log(message,LoggingLevel.Debug,eventID);
		}

		public void Debug(object message, int eventID = 0)
		{
			this.Log(message,LoggingLevel.Debug,eventID);
		}
		/// <summary>
		/// For example, "Open failed" becomes "Open failed ::", then a newline, then
		/// error.ToString(). The error must not be null, because its ToString is called directly.
		/// </summary>
		public void Debug(string message, Exception error, int eventID = 0)
		{
			Debug(message+" ::"+System.Environment.NewLine+error.ToString(), eventID);
		}


		public void Info(string message, int eventID = 0)
		{
			this.Log(message,LoggingLevel.Info,eventID);
		}

		public void Info(object message, int eventID = 0)
		{
			this.Log(message,LoggingLevel.Info,eventID);
		}

		public void Info(string message, Exception error, int eventID = 0)
		{
			Info(message+" ::"+System.Environment.NewLine+error.ToString(), eventID);
		}

		public void Warning(string message, int eventID = 0)
		{
			this.Log(message,LoggingLevel.Warning,eventID);
		}

		public void Warning(object message, int eventID = 0)
		{
			this.Log(message,LoggingLevel.Warning,eventID);
		}

		public void Warning(string message, Exception error, int eventID = 0)
		{
			Warning(message+" ::"+System.Environment.NewLine+error.ToString(), eventID);
		}

		public void Error(string message, int eventID = 0)
		{
			this.Log(message,LoggingLevel.Error,eventID);
		}

		public void Error(object message, int eventID = 0)
		{
			this.Log(message,LoggingLevel.Error,eventID);
		}
		
		public void Error(string message, Exception error, int eventID = 0)
		{
			Error(message+" ::"+System.Environment.NewLine+error.ToString(), eventID);
		}

		/// <summary>
		/// A missing writer drops the message silently instead of throwing.
		/// </summary>
		public void Log(string message, LoggingLevel loggingLevel,int eventID)
		{
			if(this.logWriter==null)
				return;
			
			this.logWriter.Log(message,loggingLevel, eventID);
		}

		public void Log(object message, LoggingLevel loggingLevel,int eventID)
		{
			if(this.logWriter==null)
				return;
			
			this.logWriter.Log(message,loggingLevel, eventID);
		}
	}
}
