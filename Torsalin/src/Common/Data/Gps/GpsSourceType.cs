using System.Runtime.Serialization;

namespace Torsalin.Common.Data.Gps
{
    /// <summary>
    /// Sent by member name over the contract. None is the zero member, so an unset field reads as
    /// None.
    /// </summary>
    [DataContract]
    public enum GpsSourceType
    {
        [EnumMember]
        None,
        /// <summary>
        /// Com-порт подключен напрямую
        /// </summary>
        [EnumMember]
        ComPort,
        /// <summary>
        /// Bluetooth-порт подключен напрямую
        /// </summary>
        [EnumMember]
        Bluetooth,
        [EnumMember]
        GarminUsb,
        /// <summary>
        /// Сенсоры подключены к хаб-системе, которая является локальным сервером.
        /// Сенсоры могут быть подключены как по COM или BlueTooth.
        /// </summary>
        [EnumMember]
        Mixed
    }
}
