/*
 * Signals WCF setup or runtime failures by passing the message, the inner exception or the
 * serialization data to TorsalinException, and adds no state of its own.
 */
using System;
using System.Runtime.Serialization;

namespace Torsalin.Exceptions
{
   /// <summary>
   /// Ошибка настройки или работы WCF.
   /// </summary>
   [Serializable]
   public class WCFException : TorsalinException
   {
      public WCFException (string message) : base(message)
      {
      }

      public WCFException (string message, Exception innerException) : base(message, innerException)
      {
      }

      protected WCFException (SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
   }
}
