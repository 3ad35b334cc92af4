/*
 * Exception type for errors while working with an Excel document. It derives from the library
 * base, so callers can catch it specifically or as a TorsalinException.
 */
using System;
using System.Runtime.Serialization;

namespace Torsalin.Exceptions
{
   /// <summary>
   /// Ошибка при работе с документом Excel.
   /// </summary>
   [Serializable]
   public class ExcelException : TorsalinException
   {
      public ExcelException (string message) : base(message)
      {
      }

      public ExcelException (string message, Exception innerException) : base(message, innerException)
      {
      }

      /// <summary>
      /// Serialization constructor, used together with [Serializable] to rebuild the exception from
      /// serialized data.
      /// </summary>
      protected ExcelException (SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
   }
}
