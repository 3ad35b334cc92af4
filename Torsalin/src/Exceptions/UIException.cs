/*
 * Carries two texts: UIMessage for display to the user and the standard Message for developers and
 * logs. The constructors without a separate message use the user text as both. GetObjectData
 * writes UIMessage and the protected constructor reads it back under the same "UIMessage" key, so
 * those two must stay in sync.
 */
using System;
using System.Runtime.Serialization;

namespace Torsalin.Exceptions
{
   /// <summary>
   /// Исключение с сообщением для пользователя (UIMessage) отдельно от сообщения для программиста.
   /// </summary>
   [Serializable]
   public class UIException : TorsalinException
   {
      /// <summary>
      /// Single-text form: Message ends up equal to UIMessage.
      /// </summary>
      public UIException (string uiMessage) : this(uiMessage, uiMessage)
      {
      }

      public UIException (string uiMessage, string message) : base(message)
      {
         UIMessage = uiMessage;
      }

      public UIException (string uiMessage, Exception innerException) : this(uiMessage, uiMessage, innerException)
      {
      }

      public UIException (string uiMessage, string message, Exception innerException) : base(message, innerException)
      {
         UIMessage = uiMessage;
      }

      protected UIException (SerializationInfo info, StreamingContext context) : base(info, context)
      {
         // Reads the key that GetObjectData stores; data lacking that key makes GetString throw
         // during deserialization.
         UIMessage = info.GetString("UIMessage");
      }

      /// <summary>
      /// Сообщение для пользователя
      /// </summary>
      public string UIMessage { get; private set; }

      public override void GetObjectData (SerializationInfo info, StreamingContext context)
      {
         // Base data is written first so the message, inner exception and stack trace are kept
         // alongside UIMessage.
         base.GetObjectData(info, context);
         info.AddValue("UIMessage", UIMessage);
      }
   }
}
