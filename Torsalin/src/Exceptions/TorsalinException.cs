/*
 * Root exception of the library that the other exception types derive from, so a single catch
 * handles all of them. The protected constructor restores instances during serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Torsalin.Exceptions
{
   /// <summary>
   /// Базовое исключение библиотеки.
   /// </summary>
   [Serializable]
   public class TorsalinException : Exception
   {
      public TorsalinException ()
      {
      }

      public TorsalinException (string message) : base(message)
      {
      }

      public TorsalinException (string message, Exception innerException) : base(message, innerException)
      {
      }

      protected TorsalinException (SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
   }
}
