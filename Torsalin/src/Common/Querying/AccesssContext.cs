using System;
using System.Runtime.Serialization;

namespace Torsalin.Common.Querying
{
    /// <summary>
    /// Unlike the other contract types, this class has no DataContract attribute, so its DataMember
    /// attributes are not what drives serialization.
    /// </summary>
    public class AccesssContext
    {
        /// <summary>
        /// Объект, к которому идет доступ.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Тип объекта, к которому идет доступ.
        /// </summary>
        [DataMember]
        public string ObjectType { get; set; }

        /// <summary>
        /// Тип доступа, с которым желает подключиться объект.
        /// </summary>
        [DataMember]
        public int AccessActionId { get; set; }

        /// <summary>
        /// Тип шаблона доступа.
        /// </summary>
        [DataMember]
        public int ACLTypeId { get; set; }

        /// <summary>
        /// Сгенирированный тип шаблона объекта, к которому идет доступ
        /// </summary>
        [DataMember]
        public string PatternObjectType { get; set; }

        /// <summary>
        /// Сгенированный id шаблона объекта (для строковых и целочисленных объектов) к которому идет доступ
        /// </summary>
        [DataMember]
        public string PatternObjectId { get; set; }

        /// <summary>
        /// Сгенированный id шаблона объекта (для Guid объектов) к которому идет доступ
        /// </summary>
        [DataMember]
        public Guid? PatternObjectGuid { get; set; }

        /// <summary>
        /// Сгенерированный guid id группы, к которой относится объект (для каждого объекта можно вычислить).
        /// </summary>
        [DataMember]
        public Guid? UserGroupId { get; set; }
    }
}
