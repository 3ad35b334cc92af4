using System.Runtime.Serialization;
using System.ServiceModel;

namespace Torsalin.Exceptions
{
   /// <summary>
   /// Класс ошибки валидации для UI
   /// </summary>
   [DataContractAttribute]
   public class ValidationErrorInfo
   {
      /// <summary>
      /// Parameterless constructor, needed when a data contract client builds this object.
      /// </summary>
      public ValidationErrorInfo()
      {
      }

      /// <summary>
      /// Имя обьекта, что вызвал ошибку
      /// </summary>
      [DataMemberAttribute]
      public string ObjectName { get; set; }

      /// <summary>
      /// Свойство, которое традиционно выцепил пользователь 
      /// (прилипло к методу GetProperty(Объект, "свойство")
      /// </summary>
      [DataMemberAttribute]
      public string NativePropertyName { get; set; }
      
      /// <summary>
      /// Сообщение, описывающее ошибку
      /// </summary>
      [DataMemberAttribute]
      public string Message { get; set; }
   }
}
