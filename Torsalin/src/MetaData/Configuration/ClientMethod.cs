using System;
using System.Runtime.Serialization;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Configuration
{
    /// <summary>
    /// Вызываемый из представления на форме метод.
    /// </summary>
    [DataContract]
    public class ClientMethod : IClientMethod
    {
        /// <summary>
        /// Имя метода. Note: сериализуется/десериализуется неявно.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Заголовок метода. Note: сериализуется/десериализуется неявно.
        /// </summary>
        [DataMember]
        public string Caption { get; set; }

        /// <summary>
        /// Кртика в текстовом формате. Note: сериализуется/десериализуется неявно.
        /// </summary>
        [DataMember]
        public string Icon { get; set; }

        /// <summary>
        /// Тип метода. Note: сериализуется/десериализуется неявно.
        /// </summary>
        /// <seealso cref="MethodType"/>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// Сервис, в котором находится метод. Note: сериализуется/десериализуется неявно.
        /// </summary>
        [DataMember]
        public string Service { get; set; }

        /// <summary>
        /// Вызываемый метод. Note: сериализуется/десериализуется неявно.
        /// </summary>
        [DataMember]
        public string Method { get; set; }

        /// <summary>
        /// Дополнительная информация. Note: сериализуется/десериализуется неявно.
        /// </summary>
        [DataMember]
        public string ExtraData { get; set; }

        /// <summary>
        /// Кол-во элементов массива, для которого срабатывает метод.
        /// </summary>
        [DataMember]
        public ItemsCountEnum ItemsCount { get; set; }
    }
}
