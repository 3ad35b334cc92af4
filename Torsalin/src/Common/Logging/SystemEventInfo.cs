namespace Torsalin.Common.Logging
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Компонент событий
    /// </summary>
    [Serializable]
    [DataContract]
    public class SystemEventInfo
    {
        /// <summary>
        /// Уровень типов системного сообщения
        /// </summary>
        [DataMember]
        public string LogLevel { get; set; }

        /// <summary>
        /// Время формирования сообщения
        /// </summary>
        [DataMember]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Источник сообщения
        /// </summary>
        [DataMember]
        public string Source { get; set; }

        /// <summary>
        /// Имя пользователя
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Имя машины
        /// </summary>
        [DataMember]
        public string MachineName { get; set; }

        /// <summary>
        /// Системное сообщение
        /// </summary>
        [DataMember]
        public object Message { get; set; }

        /// <summary>
        /// Индекс сообщения
        /// </summary>
        [DataMember]
        public int Index { get; set; }
    }
}
