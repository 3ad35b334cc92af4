using System;
namespace Torsalin.Common.Logging
{
	/// <summary>
	/// Implementation of log message writer
	/// </summary>
	internal class LogWriter : ILogWriter
	{
		/// <summary>
		/// Pointers to Log resivers
		/// </summary>
		private System.Collections.Generic.IList<LogResiverRef> logResivers;
		#region Constructors
		/// <summary>
		/// Simple constructor of LogWriter class
		/// </summary>
		/// <param name="sourceName">Source of logging</param>
		public LogWriter(string sourceName)
		{
			this.Name = sourceName;
			this.LoggingLevel = LoggingLevel.Info;
			this.logResivers = null;
		}
		/// <summary>
		/// Constructor of LogWriter class with shecify Logging level
		/// </summary>
		/// <param name="sourceName"></param>
		/// <param name="level"></param>
		public LogWriter(string sourceName, LoggingLevel level)
		{
			this.Name = sourceName;
			this.LoggingLevel = level;
			this.logResivers = null;
		}
		/// <summary>
		/// Hash function
		/// </summary>
		public override int GetHashCode()
		{
			// Identity is the writer name, so two writers with the same name are equal and hash
			// alike; Name must not be null.
			return this.Name.GetHashCode();
		}
		/// <summary>
		/// Compare function
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj is ILogWriter)
			{
			    return Name.Equals(((ILogWriter)obj).Name);
			}
			return base.Equals (obj);
		}
#endregion
		#region Properies
		/// <summary>
		/// Poiters to log resivers
		/// </summary>
		public System.Collections.Generic.IList<LogResiverRef> LogResivers
		{
			get
			{
				// Returns a copy; changing the list does not rebind receivers, only assigning the
				// property does.
				System.Collections.Generic.List<LogResiverRef> retValue = new System.Collections.Generic.List<LogResiverRef>();
				if(logResivers!=null)
					retValue.AddRange(logResivers);
				return retValue;
			}
			set
			{
				// Detaches this writer from every old receiver before attaching the new ones;
				// assigning null leaves the previous list in place after detaching it.
				if(logResivers!=null)
				{
					foreach(LogResiverRef logResiverRef in logResivers)
						logResiverRef.LogResiver.RemoveWriter(this);
				}
				if(value!=null)
				{
					logResivers = new System.Collections.Generic.List<LogResiverRef>(value.Count);
					foreach(LogResiverRef logResiverRef in value)
					{
						logResiverRef.LogResiver.AddWriter(this);
						logResivers.Add(logResiverRef);
					}
				}
			}
		}
		/// <summary>
		/// Type of logging
		/// </summary>
		public LoggingLevel LoggingLevel
		{
			get;
			set;
		}
		/// <summary>
		/// Name of the log writer
		/// </summary>
		public string Name
		{
			get;
			set;
		}
#endregion
				#region ILogWriter Members
		/// <summary>
		/// Log message by it log resivers
		/// </summary>
		public void Log(
			object message,
			LoggingLevel loggingLevel,
			int eventID)
		{
			if(logResivers==null) return;
			foreach(LogResiverRef logResiverRef in logResivers)
			{
				//We will log if logresiv level or writer loglevel is suit
				//It'not a expected feature, but very useful
				if(this.LoggingLevel<=loggingLevel ||
					logResiverRef.LoggingLevel<=loggingLevel)
				{
					logResiverRef.LogResiver.Log(
						this,
						message,
						loggingLevel,
						eventID);
				}
			}
		}
		#endregion
	}
}
