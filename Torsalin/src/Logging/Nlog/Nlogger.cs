/*
 * Implements ILog on top of NLog and sends every call to the logger named "nlog", fetched from
 * LogManager on each call. The message overloads pass text and format arguments straight through.
 * The exception overloads log exception.ToString(), which includes the exception's own stack
 * trace.
 */
using System;
using System.Diagnostics;

using NLog;

using Torsalin.Interfaces.Logging;

namespace Torsalin.Logging.Nlog
{
   public class Nlogger : ILog
   {
      public void Error (string message)
      {
         LogManager.GetLogger("nlog").Error (message);
      }

      public void Error (Exception exception)
      {
         LogManager.GetLogger("nlog").Error (exception.ToString());
      }
      
      public void Error(string prefix, Exception exception)
      {
         // The prefix and the exception text go on separate lines through NLog's format
         // placeholders.
         LogManager.GetLogger("nlog").Error("{0}\n{1}", prefix, exception.ToString());
      }

      public void Error (Exception exception, LogOptions logOptions) 
      {
         Logger logger = LogManager.GetLogger("nlog");

         // The bitwise AND tests only the IncludeCommonInfo flag and ignores any other bits. When
         // the flag is set, a stack trace captured here, at the logging call, is appended after
         // the exception text.
         if (LogOptions.IncludeCommonInfo == (logOptions & LogOptions.IncludeCommonInfo))
            logger.Error (exception.ToString() + System.Environment.NewLine + new StackTrace().ToString());
         else
            logger.Error (exception.ToString());
      }

      public void Info(string message)
      {
         LogManager.GetLogger("nlog").Info(message);
      }

      public void Info(string message, params object[] args)
      {
         LogManager.GetLogger("nlog").Info(message, args);
      }

      public void Debug(string message)
      {
          LogManager.GetLogger("nlog").Debug(message);
      }

      public void Debug(string message, params object[] args)
      {
          LogManager.GetLogger("nlog").Debug(message, args);
      }

      public void Warn(string message)
      {
          LogManager.GetLogger("nlog").Warn(message);
      }

      public void Warn(string message, params object[] args)
      {
          LogManager.GetLogger("nlog").Warn(message, args);
      }
   }
}
