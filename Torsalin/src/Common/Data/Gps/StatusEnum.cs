using System.Runtime.Serialization;

namespace Torsalin.Common.Data.Gps
{
    /// <summary>
    /// Values rise with data quality from Warning 0 to DGPS 4. GPS and DGPS here are 3 and 4, while
    /// in FixQualityEnum they are 1 and 2, so a numeric cast between the two does not map.
    /// </summary>
    [DataContract]
    public enum StatusEnum
    {
        /// <summary>
        /// Sensor inaccessibility
        /// </summary>
        [EnumMember]
        Warning=0,
        /// <summary>
        /// Sensor accessibility without data
        /// </summary>
        [EnumMember]
        OK=1,
        /// <summary>
        /// Sensor accessibility with bad data
        /// </summary>
        [EnumMember]
        BadFix=2,
        /// <summary>
        /// Sensor accessibility with GPS data
        /// </summary>
        [EnumMember]
        GPS=3,
        /// <summary>
        /// Sensor accessibility with GPS+ data
        /// </summary>
        [EnumMember]
        DGPS=4
    }
}
