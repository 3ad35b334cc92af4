/*
 * Exception that gathers several validation errors into one list of ValidationErrorInfo, built
 * either from ValidationExceptions or from ready infos. ToString renders a header and then one
 * line per error, and UIMessage exposes that same text for display.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Torsalin.Exceptions
{
   /// <summary>
   /// Класс исключений, описывающий ошибки или исключения валидации обьекта
   /// </summary>
   [Serializable]
   [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
   public class ValidationListException : TorsalinException
   {
      /// <summary>
      /// Конструктор эксепшена
      /// </summary>
      /// <param name="message">Сообщение</param>
      public ValidationListException (string message) : base(message)
      {
      }
      
      /// <summary>
      /// Конструктор эксепшена
      /// </summary>
      /// <param name="message">Сообщение</param>
      /// <param name="errorList">Список ошибок</param>
      public ValidationListException (string message, List<ValidationException> errorList)
         : base(message)
      {
         // Only each exception's ErrorInfo is kept, not the exception itself. A null errorList
         // throws here. The message-only constructor leaves ErrorList null, which ToString checks
         // for.
         ErrorList = new List<ValidationErrorInfo>();
         foreach (ValidationException validationException in errorList)
            ErrorList.Add(validationException.ErrorInfo);
      }


      /// <summary>
      /// Конструктор эксепшена
      /// </summary>
      /// <param name="message">Сообщение</param>
      /// <param name="errorList">Тип сообщения для клиента</param>
      public ValidationListException (string message, List<ValidationErrorInfo> errorList)
         : base(message)
      {
         // Copies the caller's list, so later adds or removes on it do not change this exception.
         // The info objects themselves are shared, not copied.
         ErrorList = new List<ValidationErrorInfo>(errorList);
      }

      
      /// <summary>
      /// Коллекция ошибок для данного экземпляра
      /// </summary>
      public List<ValidationErrorInfo> ErrorList { get; private set; }
      
      public override string ToString ()
      {
         // A null or empty Message falls back to a fixed header, so the text never starts blank.
         StringBuilder sb = new StringBuilder(String.IsNullOrEmpty(Message) ? "При проверке объекта произошли ошибки:" : Message);

         if (ErrorList != null)
         {
            foreach (ValidationErrorInfo vi in ErrorList)
            {
               sb.AppendLine();
               sb.Append("Значение в '");

               // The name shown is chosen in order: NativePropertyName if it has non-space text,
               // then ObjectName without its trailing dot, then ObjectName as is. For example,
               // ObjectName "Order." with Message "required" yields "Значение в 'Order' неверно -
               // required".
               if (!String.IsNullOrWhiteSpace(vi.NativePropertyName))
               {
                  sb.Append(vi.NativePropertyName);
               }
               else if (!String.IsNullOrEmpty(vi.ObjectName) && vi.ObjectName.EndsWith("."))
               {
                  sb.Append(vi.ObjectName.Substring(0, vi.ObjectName.Length - 1));
               }
               else
               {
                  sb.Append(vi.ObjectName);
               }

               sb.Append("' неверно - ");
               sb.Append(vi.Message);
            }
         }
         return sb.ToString ();
      }

      /// <summary>
      /// Сообщение для пользователя
      /// </summary>
      public string UIMessage
      {
         get { return ToString(); }
      }
   }   
}
