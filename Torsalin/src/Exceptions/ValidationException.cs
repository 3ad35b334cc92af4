/*
 * Validation exception that carries a serializable ValidationErrorInfo for the client alongside
 * the normal exception message. Both constructors create that info with only Message set to the
 * exception message. The caller fills ObjectName and NativePropertyName later, and ToString builds
 * user text from them.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Torsalin.Exceptions
{
   /// <summary>
   /// Класс исключений, описывающий ошибки или исключения валидации обьекта
   /// </summary>
   [Serializable]
   [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
   public class ValidationException : TorsalinException
   {
      /// <summary>
      /// Конструктор эксепшена
      /// </summary>
      /// <param name="message">Сообщение</param>
      public ValidationException (string message) : base(message)
      {
         // ErrorInfo is created here so that ToString and ValidationListException can read it
         // without a null check.
         ErrorInfo = new ValidationErrorInfo();
         ErrorInfo.Message = message;
      }
      
      /// <summary>
      /// Конструктор эксепшена
      /// </summary>
      /// <param name="message">Сообщение</param>
      public ValidationException (string message, Exception innerException) : base(message, innerException)
      {
         ErrorInfo = new ValidationErrorInfo();
         ErrorInfo.Message = message;
      }

      /// <summary>
      /// Информация об ошибке, предназначенная для передачи клиенту
      /// </summary>
      public ValidationErrorInfo ErrorInfo { get; set; }

      public override string ToString ()
      {
         string message = null;

         // An ObjectName ending in a dot marks a whole object rather than one property. "Order."
         // with Message "required" gives the plural "свойств объекта 'Order'" wording with the dot
         // cut off. Any other name, empty included, goes into the single-property wording
         // unchanged.
         if (!String.IsNullOrEmpty(ErrorInfo.ObjectName) && ErrorInfo.ObjectName.EndsWith("."))
            message = String.Format("Значение свойств объекта '{0}' привело к ошибке. {1}",
               ErrorInfo.ObjectName.Substring(0, ErrorInfo.ObjectName.Length - 1),
               ErrorInfo.Message);
         else
            message = String.Format ("Значение свойства '{0}' привело к ошибке. {1}",
               ErrorInfo.ObjectName,
               ErrorInfo.Message);

         return message;
      }
   }
}
